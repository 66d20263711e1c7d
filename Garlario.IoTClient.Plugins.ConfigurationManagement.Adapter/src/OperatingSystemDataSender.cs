/*
 * Reads the Windows version, edition and display build from the local machine registry and
 * publishes them as a JSON reporting message on the message bus. SendOsDataToMessageBus gathers
 * both strings through SearchValueInRegistry and wraps them in a version 1 payload of type
 * Operating System Data. It publishes a Signal message with a fresh id and UTC timestamp under the
 * ReportingMessage topic. A missing registry value ends the send after logging, so no partial
 * message is published.
 */
using System;
using System.Linq;
using Garlario.IoTClient.Common.Contracts;
using Garlario.IoTClient.Common.Services.Registry;
using Garlario.IoTClient.Common.Services.Serialization;
using Garlario.IoTClient.Plugins.ConfigurationManagement.Contracts;
using Garlario.IoTClient.ReportingModule.Contracts;
using Garlario.MAP.Contracts.Services.Logging;
using MessageType = Garlario.IoTClient.ReportingModule.Contracts.MessageType;

namespace Garlario.IoTClient.Plugins.ConfigurationManagement.Adapter
{
    internal class OperatingSystemDataSender : IOperatingSystemDataSender
    {
        private readonly IMessageBus _messageBus;
        private readonly ILoggingChannel _loggingChannel;
        private readonly IRegistryService _registryService;

        /// <summary>
        /// The constructor is internal, so the container builds this type through the factory in
        /// DependencyInjectionModule.
        /// </summary>
        internal OperatingSystemDataSender(IMessageBus messageBus, ILoggingChannelFactory loggingChannelFactory,
            IRegistryService registryService)
        {
            _messageBus = messageBus;
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(OperatingSystemDataSender));
            _registryService = registryService;
        }

        public void SendOsDataToMessageBus()
        {
            string operatingSystemData;
            string buildVersion;

            try
            {
                operatingSystemData = SearchInRegistryForOsData();
                buildVersion = SearchInRegistryForBuildVersion();
            }
            catch (RegistryValueMissingException e)
            {
                // Only a missing value is caught; other exceptions from the registry calls reach
                // the caller.
                _loggingChannel.LogException(() => "Collecting operating system data failed.", e);
                return;
            }

            // The anonymous type puts the members osData and buildVersion into the payload.
            var reportingPayload = new ReportingPayload(
                payload: JsonSerializerWrapper.SerializeToUtf8Bytes(new { osData = operatingSystemData, buildVersion }),
                payloadType: "Operating System Data",
                version: 1);
            var reportingMessage = new ReportingMessage(Guid.NewGuid(), MessageType.Signal, ContentType.Json,
                Priority.Normal, DateTimeOffset.UtcNow, reportingPayload);
            _messageBus.Publish(topic: "ReportingMessage", reportingMessage);
            _loggingChannel.Log(() => "Enqueue message successful");
        }

        private string SearchInRegistryForOsData()
        {
            var operatingSystemMajor = SearchValueInRegistry("CurrentMajorVersionNumber");
            var operatingSystemEdition = SearchValueInRegistry("CompositionEditionID");

            // Example: major version 10 and edition Enterprise give "Windows 10 Enterprise".
            var operatingSystemData = "Windows " + operatingSystemMajor + " " + operatingSystemEdition;

            _loggingChannel.Log(() => "Current operating system: " + operatingSystemData);

            return operatingSystemData;
        }

        private string SearchInRegistryForBuildVersion()
        {
            var buildVersion = SearchValueInRegistry("DisplayVersion");

            _loggingChannel.Log(() => "Current build version: " + buildVersion);

            return buildVersion;
        }

        /// <summary>
        /// Opens Software\Microsoft\Windows NT\CurrentVersion under local machine on each call, so
        /// one send opens it three times. The name must match exactly, including case, because the
        /// invariant-culture comparison is case-sensitive. A numeric value such as a DWORD is
        /// turned into invariant-culture text.
        /// </summary>
        private string SearchValueInRegistry(string valueName)
        {
            using var softwareKey = _registryService.LocalMachine().OpenSubKey(@"Software");
            using var keyForOperatingSystemVersion = softwareKey.OpenSubKey(@"Microsoft\Windows NT\CurrentVersion");
            var registryValueNames = keyForOperatingSystemVersion.GetValueNames();
            var registryValueName = registryValueNames?.FirstOrDefault(x => x.Equals(valueName, StringComparison.InvariantCulture));
            if (registryValueName is not null)
            {
                var registryValueData = Convert.ToString(keyForOperatingSystemVersion.GetValue(registryValueName), System.Globalization.CultureInfo.InvariantCulture);
                if (registryValueData is not null)
                {
                    return registryValueData;
                }
            }

            // Reached when the name is absent or the value name list is null; the sender then
            // skips the whole send.
            throw new RegistryValueMissingException("Could not find " + valueName + " in registry");
        }
    }
}
