/*
 * Publishes two independent reports on the message bus: first the text of this instrument's
 * hardware info file, then the path of its newest instrument configuration file. Each step asks
 * its checker for a path and skips publishing when the answer is empty, so one missing file
 * doesn't stop the other report. Both go through PublishToMessageBus, which wraps the text as
 * UTF-8 in a ReportingMessage with a fresh id and the current UTC time.
 */
namespace Garlario.IoTClient.Plugins.ConfigurationManagement.FluentEvo.Senders
{
    using System;
    using System.Text;

    using Garlario.IoTClient.Common.Contracts;
    using Garlario.IoTClient.Plugins.ConfigurationManagement.Contracts;
    using Garlario.IoTClient.ReportingModule.Contracts;
    using Garlario.MAP.Contracts.Services.Logging;
    using Severity = Garlario.MAP.Contracts.Services.Logging.Severity;
    using MessageType = Garlario.IoTClient.ReportingModule.Contracts.MessageType;

    internal class HardwareSender : IConfigurationHardwareSender
    {
        private readonly IMessageBus _messageBus;
        private readonly ILoggingChannel _loggingChannel;
        private readonly IHardwareFileChecker _hardwareFileChecker;
        private readonly Common.Util.Wrappers.IFile _file;
        private readonly IInstrumentConfigurationFileChecker _instrumentConfigurationFileChecker;

        internal HardwareSender(
            IHardwareFileChecker hardwareFileChecker,
            IInstrumentConfigurationFileChecker instrumentConfigurationFileChecker,
            IMessageBus messageBus,
            ILoggingChannelFactory loggingChannelFactory,
            Common.Util.Wrappers.IFile file)
        {
            _messageBus = messageBus;
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(HardwareSender));
            _hardwareFileChecker = hardwareFileChecker;
            _file = file;
            _instrumentConfigurationFileChecker = instrumentConfigurationFileChecker;
        }

        public void Send()
        {
            // The hardware report goes first. An exception thrown outside its read step would keep
            // the config path from being sent.
            SendHardwareFileContent();
            SendConfigFilePath();
        }

        private void SendHardwareFileContent()
        {
            var pathToHardwareInfoFile = _hardwareFileChecker.GetHardwareInfoFilePath();
            // Whitespace-only paths count as none, and the file is checked again through the IFile
            // wrapper before it is read.
            if (!string.IsNullOrWhiteSpace(pathToHardwareInfoFile) && _file.Exists(pathToHardwareInfoFile))
            {
                try
                {
                    var content = _file.ReadAllText(pathToHardwareInfoFile);
                    PublishToMessageBus(content, "Hardware info", MessageType.HardwareInfo, ContentType.Json, Priority.Medium);
                }
                catch (Exception e)
                {
                    _loggingChannel.LogException(
                        () => $"Hardware File {pathToHardwareInfoFile} couldn't be read.",
                        e);
                }
            }
        }

        private void SendConfigFilePath()
        {
            var pathToInstrumentConfiguration = _instrumentConfigurationFileChecker
                .GetNewestInstrumentConfigFilePath();

            if (!string.IsNullOrEmpty(pathToInstrumentConfiguration))
            {
                // Only the path string is sent, not the file contents. It is labelled with the
                // Event type name and marked as encrypted content at low priority.
                PublishToMessageBus(pathToInstrumentConfiguration, MessageType.Event.ToString(), MessageType.Event, ContentType.Encrypted, Priority.Low);
            }
        }

        private void PublishToMessageBus(
            string contentToSend,
            string payloadType,
            MessageType typeOfMessage,
            ContentType contentType,
            Priority priority)
        {
            // The label becomes the payload type: "Hardware info" for the hardware report, or
            // "Event" for the config path.
            var payload = new ReportingPayload(Encoding.UTF8.GetBytes(contentToSend), payloadType, 1);
            var message = new ReportingMessage(
                Guid.NewGuid(),
                typeOfMessage,
                contentType,
                priority,
                DateTimeOffset.UtcNow,
                payload);
            // Every report goes out on the topic named ReportingMessage.
            _messageBus.Publish(nameof(ReportingMessage), message);
        }
    }
}
