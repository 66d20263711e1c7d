/*
 * Remembers which firmware files were last sent, with their last-change times, and persists that
 * map as indented JSON in the data store under a fixed name. The constructor loads the stored map
 * once. HasChanges compares a new scan with it, and SaveChanges rewrites the store and then the
 * in-memory copy.
 */
namespace Garlario.IoTClient.Plugins.ConfigurationManagement.FluentEvo.Senders
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    using Newtonsoft.Json;

    using Garlario.IoTClient.Plugins.ConfigurationManagement.Contracts;
    using Garlario.MAP.Contracts.Services.DataStore;
    using Garlario.MAP.Contracts.Services.Logging;

    internal class FluentEvoFirmwareRepository : IConfigFileRepository
    {
        private readonly IDataStore _dataStore;

        private const string FileName = "FluentEvo_FirmwareInfo";

        private readonly Dictionary<string, DateTime> _previouslySentFilesWithLastChangedTime =
            new Dictionary<string, DateTime>();

        internal FluentEvoFirmwareRepository(IDataStore dataStore, ILoggingChannelFactory loggingChannelFactory)
        {
            _dataStore = dataStore;
            var loggingChannel = loggingChannelFactory.CreateChannel(typeof(FluentEvoFirmwareRepository));

            // A missing entry leaves the map empty, so HasChanges returns true for any non-empty
            // input.
            if (!_dataStore.DoesNameExist(FileName, typeof(IConfigurationManagementRepository)))
            {
                return;
            }

            using var stream = _dataStore.OpenToRead(FileName, typeof(IConfigurationManagementRepository));
            using var reader = new StreamReader(stream);
            // A stored JSON null is only logged, while malformed JSON throws out of the
            // constructor.
            var storedFiles =
                JsonConvert.DeserializeObject<Dictionary<string, DateTime>>(reader.ReadToEnd());
            if (storedFiles != null)
            {
                _previouslySentFilesWithLastChangedTime = storedFiles;
            }
            else
            {
                loggingChannel.Log(() => "Can not parse firmware information", Severity.Error);
            }
        }

        public bool HasChanges(Dictionary<string, DateTime> currentFiles)
        {
            // Pairs are compared in enumeration order, so both maps need the same keys and times
            // in the same order. Two empty maps count as unchanged.
            return !currentFiles.AsEnumerable().SequenceEqual(_previouslySentFilesWithLastChangedTime.AsEnumerable());
        }

        public void SaveChanges(Dictionary<string, DateTime> currentFiles)
        {
            if (_dataStore.DoesNameExist(FileName, typeof(IConfigurationManagementRepository)))
            {
                _dataStore.Delete(FileName, typeof(IConfigurationManagementRepository));
            }

            using var stream = _dataStore.OpenToWrite(FileName, typeof(IConfigurationManagementRepository));
            // When no writable stream comes back, the stored entry is already deleted and the
            // in-memory map keeps its old contents.
            if (stream == null)
            {
                return;
            }

            using var writer = new StreamWriter(stream);
            var serializer = new JsonSerializer { Formatting = Formatting.Indented };
            serializer.Serialize(writer, currentFiles);
            // Entries are copied rather than keeping the caller's reference, so later edits to the
            // caller's dictionary don't change what HasChanges compares with.
            _previouslySentFilesWithLastChangedTime.Clear();
            foreach (var file in currentFiles)
            {
                _previouslySentFilesWithLastChangedTime[file.Key] = file.Value;
            }
        }
    }
}
