/*
 * Turns an alias change into a low-priority reporting message and publishes it on the message bus.
 * Handle wraps the key, value and time in a PropertyUpdate, serializes it to UTF-8 JSON and sends
 * it as an UpdateInstrumentConfiguration message on the "ReportingMessage" topic.
 */
using Garlario.IoTClient.Core.Domain;
using Garlario.IoTClient.Common.Contracts;
using Garlario.IoTClient.ReportingModule.Contracts;
using Garlario.IoTClient.Common.Services.Serialization;

namespace Garlario.IoTClient.Core.Configuration.MessageHandlers
{
    public class AliasMessageHandler : IMessageHandler
    {
        private readonly IMessageBus _messageBus;

        /// <inheritdoc />
        public string Name => "Alias";

        public AliasMessageHandler(IMessageBus messageBus)
        {
            _messageBus = messageBus;
        }

        /// <inheritdoc/>
        public void Handle(string key, string value, DateTimeOffset dateTime)
        {
            // A null value is sent as an empty string, and the key becomes the update's Type.
            var propertyUpdate = new PropertyUpdate
            {
                LastUpdatedOn = dateTime,
                Type = key,
                Value = value == null ? string.Empty : value
            };

            var utf8JsonAsBytes = JsonSerializerWrapper.SerializeToUtf8Bytes(propertyUpdate);
            var reportingPayload = new ReportingPayload(utf8JsonAsBytes, "PropertyUpdate", 1);
            // Each call gets a fresh Guid, so repeated identical updates are still separate
            // messages.
            var reportingMessage = new ReportingMessage(Guid.NewGuid(), MessageType.UpdateInstrumentConfiguration, ContentType.Json, Priority.Low, dateTime, reportingPayload);
            _messageBus.Publish("ReportingMessage", reportingMessage);
        }
    }
}
