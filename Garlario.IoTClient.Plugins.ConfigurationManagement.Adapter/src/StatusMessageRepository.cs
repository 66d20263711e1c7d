namespace Garlario.IoTClient.Plugins.ConfigurationManagement.Adapter
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Newtonsoft.Json;
    using Garlario.IoTClient.Plugins.ConfigurationManagement.Contracts;
    using Garlario.MAP.Contracts.Services.DataStore;

    /// <summary>
    /// StatusMessageRepository Repository.
    /// The StatusMessageRepository will be saved in its own JSON file
    /// to be able to restore the messages after a restart
    /// without doing anything in case a problem is not resolved.
    /// </summary>
    public class StatusMessageRepository : IStatusMessageRepository
    {
        private const string FileName = "StatusMessages.json";
        private readonly System.Type _type = typeof(StatusMessageRepository);
        private readonly IDataStore _dataStore;
        private List<StatusMessage> _messages = new List<StatusMessage>();

        /// <summary>
        /// Initializes a new instance of the <see cref="StatusMessageRepository"/> class.
        /// </summary>
        /// <param name="dataStore">The data store.</param>
        public StatusMessageRepository(IDataStore dataStore)
        {
            _dataStore = dataStore;

            // Without a saved file the list starts empty, so a first run needs no data store
            // entry.
            if (!dataStore.DoesNameExist(FileName, _type))
            {
                return;
            }

            using var stream = dataStore.OpenToRead(FileName, _type);
            using var reader = new StreamReader(stream);
            var content = reader.ReadToEnd();

            // An empty or whitespace-only file leaves the list empty rather than passing blank
            // text to the deserializer.
            if (string.IsNullOrWhiteSpace(content))
            {
                return;
            }

            var messages = JsonConvert.DeserializeObject<List<StatusMessage>>(content);
            // A JSON "null" deserializes to null, so the list is never null afterwards.
            _messages = messages != null ? messages.ToList() : new List<StatusMessage>();
        }

        /// <summary>
        /// Gets the messages.
        /// </summary>
        /// <value>
        /// The messages.
        /// </value>
        public IEnumerable<StatusMessage> Messages => _messages;

        /// <summary>
        /// Clears messages from the data store.
        /// </summary>
        public void Clear()
        {
            // Only the stored file is removed; the in-memory list keeps its messages until the
            // instance is recreated.
            if (_dataStore.DoesNameExist(FileName, _type))
            {
                _dataStore.Delete(FileName, _type);
            }
        }

        /// <summary>
        /// Adds the message.
        /// </summary>
        public void AddMessage(StatusMessage statusMessage)
        {
            // Every add rewrites the whole file, so the stored file always matches the list after
            // the call.
            _messages.Add(statusMessage);
            SaveChanges();
        }

        private void SaveChanges()
        {
            // The old file is deleted before writing so the new JSON fully replaces it rather than
            // overlaying it.
            if (_dataStore.DoesNameExist(FileName, _type))
            {
                _dataStore.Delete(FileName, _type);
            }

            using var stream = _dataStore.OpenToWrite(FileName, _type);

            // When the store gives no stream, nothing is written and the earlier file stays
            // deleted.
            if (stream == null)
            {
                return;
            }

            using var writer = new StreamWriter(stream);
            var serializer = new JsonSerializer { Formatting = Formatting.Indented };
            serializer.Serialize(writer, Messages);
        }

        /// <summary>
        /// Deletes the messages.
        /// </summary>
        /// <param name="messages">The messages.</param>
        public void DeleteMessages(IEnumerable<StatusMessage> messages)
        {
            if (messages == null || !messages.Any())
            {
                return;
            }

            bool isRemovedInList = false;

            foreach (var statusMessage in messages)
            {
                // Matching is by InternalId, not by reference, so copies of a stored message also
                // remove it; only the first match per input is removed.
                var message = Messages.FirstOrDefault(d => d.Id.InternalId == statusMessage.Id.InternalId);
                if (message != null)
                {
                    isRemovedInList = true;
                    _messages.Remove(message);
                }
            }

            // The file is rewritten only when something was actually removed.
            if (isRemovedInList)
            {
                SaveChanges();
            }
        }
    }
}
