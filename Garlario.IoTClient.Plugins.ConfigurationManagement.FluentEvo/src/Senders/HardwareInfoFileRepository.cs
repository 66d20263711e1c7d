/*
 * Keeps the SystemInfo that says where the hardware info file lives, loaded once from the data
 * store when the repository is built. If no entry exists, a default SystemInfo is written to the
 * store and also kept in memory. GetSystemInfo always returns the single instance held here.
 */
namespace Garlario.IoTClient.Plugins.ConfigurationManagement.FluentEvo.Senders
{
    using System;
    using System.IO;

    using Newtonsoft.Json;

    using Garlario.MAP.Contracts.Services.DataStore;
    using Garlario.MAP.Contracts.Services.Logging;

    internal class HardwareInfoFileRepository : IHardwareInfoFileRepository
    {
        private readonly IDataStore _dataStore;

        private const string FileName = "SystemInfo";

        /// <summary>
        /// Starts as a default, so a null deserialization result still leaves a usable value.
        /// </summary>
        private readonly SystemInfo _systemInfo = new SystemInfo();

        internal HardwareInfoFileRepository(IDataStore dataStore, ILoggingChannelFactory loggingChannelFactory)
        {
            _dataStore = dataStore;
            var logger = loggingChannelFactory.CreateChannel(typeof(HardwareInfoFileRepository));

            if (!dataStore.DoesNameExist(FileName, typeof(SystemInfo)))
            {
                CreateDefault();
                return;
            }

            try
            {
                using var stream = dataStore.OpenToRead(FileName, typeof(SystemInfo));
                using var reader = new StreamReader(stream);
                var data = JsonConvert.DeserializeObject<SystemInfo>(reader.ReadToEnd());

                // A stored JSON null is logged and the default instance kept. A read or parse
                // exception is logged and rethrown, so construction fails.
                if (data == null)
                {
                    logger.Log(() => $"Cannot load SystemInfo from DataStore", Severity.Error);
                }
                else
                {
                    _systemInfo = data;
                }
            }
            catch (Exception exception)
            {
                logger.LogException(() => "Cannot load SystemInfo from DataStore", exception);
                throw;
            }
        }

        public SystemInfo GetSystemInfo()
        {
            return _systemInfo;
        }

        private void CreateDefault()
        {
            // When the store yields no stream, nothing is written; the in-memory default is used
            // either way.
            using var stream = _dataStore.OpenToWrite(FileName, typeof(SystemInfo));
            if (stream == null)
            {
                return;
            }

            using var writer = new StreamWriter(stream);
            new JsonSerializer { Formatting = Formatting.Indented }.Serialize(writer, new SystemInfo());
        }
    }
}
