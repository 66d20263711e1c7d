/*
 * Holds the software configuration and instrument identity used by the configuration senders, and
 * persists both as camel-cased JSON entries in the data store. The constructor restores the stored
 * software package list as a JSON string and the stored instrument id, keeping null-object
 * defaults when an entry is absent. Callers fill the properties and then call SaveChanges, which
 * writes the instrument id first and the software info second. Each write deletes the old entry
 * before opening a new one.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using Garlario.IoTClient.Plugins.ConfigurationManagement.Contracts;
using Garlario.IoTClient.Plugins.ConfigurationManagement.Contracts.Models;
using Garlario.MAP.Contracts.Services.DataStore;

namespace Garlario.IoTClient.Plugins.ConfigurationManagement.Adapter
{
    public class ConfigurationManagementRepository :
        IConfigurationManagementRepository
    {
        private const string SoftwareInfoName = "SoftwareInfo";
        private readonly IDataStore _dataStore;

        public ConfigurationManagementRepository(IDataStore dataStore)
        {
            _dataStore = dataStore;
            Data = new List<SoftwarePackage>();
            PreviousSentItems = string.Empty;
            SoftwareInfo = new NullSoftwareInfo();
            InstrumentId = new NullInstrumentId();
            // Only the softwarePackages part of the stored document is kept, re-serialized as
            // compact text; a document that parses to null or lacks that property yields the
            // string "null". SoftwareInfo itself is not restored and stays the null object.
            if (_dataStore.DoesNameExist(SoftwareInfoName, typeof(IConfigurationManagementRepository)))
            {
                using var dataStoreReadStream =
                    dataStore.OpenToRead(SoftwareInfoName, typeof(IConfigurationManagementRepository));
                using var reader = new StreamReader(dataStoreReadStream);
                var jContainer = JsonConvert.DeserializeObject<JObject>(reader.ReadToEnd());
                PreviousSentItems = JsonConvert.SerializeObject(jContainer?["softwarePackages"]);
            }

            if (_dataStore.DoesNameExist("InstrumentId", typeof(InstrumentId)))
            {
                using var dataStoreReadStream = dataStore.OpenToRead("InstrumentId", typeof(InstrumentId));
                using var reader = new StreamReader(dataStoreReadStream);
                var instrumentId = JsonConvert.DeserializeObject<InstrumentId>(reader.ReadToEnd());
                // A stored document that deserializes to null leaves the NullInstrumentId default
                // in place.
                if (instrumentId is not null)
                {
                    InstrumentId = instrumentId;
                }
            }
        }

        public IEnumerable<SoftwarePackage> Data { get; set; }

        public string PreviousSentItems { get; set; }

        public SoftwareInfo SoftwareInfo { get; set; }

        public InstrumentId InstrumentId { get; set; }

        public void SaveChanges()
        {
            SaveInstrumentId();
            SaveConfig();
        }

        private void SaveConfig()
        {
            // The old entry is removed even when SoftwareInfo is the null object, so saving
            // without software info clears what was stored.
            if (_dataStore.DoesNameExist(SoftwareInfoName, typeof(IConfigurationManagementRepository)))
            {
                _dataStore.Delete(SoftwareInfoName, typeof(IConfigurationManagementRepository));
            }

            if (SoftwareInfo is NullSoftwareInfo)
            {
                return;
            }

            using var stream =
                _dataStore.OpenToWrite(SoftwareInfoName, typeof(IConfigurationManagementRepository));
            // When the store returns no stream, nothing is written and PreviousSentItems keeps its
            // old value.
            if (stream is null)
            {
                return;
            }

            // Because the writer is declared after the stream, it is disposed first, which flushes
            // the JSON into the stream before the stream closes.
            using var streamWriter = new StreamWriter(stream);
            var jsonSerializer = new JsonSerializer
            {
                Formatting = Formatting.Indented,
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            };
            jsonSerializer.Serialize(streamWriter, SoftwareInfo);
            // The in-memory copy is taken from Data, not from the document just written, and only
            // after a write has happened.
            PreviousSentItems = JsonConvert.SerializeObject(Data, Formatting.Indented);
        }

        private void SaveInstrumentId()
        {
            // Unlike SaveConfig, a null-object id leaves any stored id untouched.
            if (InstrumentId is NullInstrumentId)
            {
                return;
            }

            if (_dataStore.DoesNameExist("InstrumentId", typeof(InstrumentId)))
            {
                _dataStore.Delete("InstrumentId", typeof(InstrumentId));
            }

            using var stream = _dataStore.OpenToWrite("InstrumentId", typeof(InstrumentId));
            if (stream is null)
            {
                return;
            }

            using var streamWriter = new StreamWriter(stream);
            var jsonSerializer = new JsonSerializer
            {
                Formatting = Formatting.Indented,
                ContractResolver = new CamelCasePropertyNamesContractResolver()
            };
            jsonSerializer.Serialize(streamWriter, InstrumentId);
        }
    }
}
