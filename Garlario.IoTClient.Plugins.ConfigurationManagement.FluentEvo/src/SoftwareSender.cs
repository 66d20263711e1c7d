/*
 * Reports the instrument's installed FluentEvo software. Send reads platform, serial number and
 * size from configuration and stores them as the repository's InstrumentId. It then gathers
 * packages from the software finder, publishes them as a JSON SoftwareInfo message on the bus, and
 * finally saves the same data in the repository. Incomplete configuration stops it before anything
 * is published or stored.
 */
namespace Garlario.IoTClient.Plugins.ConfigurationManagement.FluentEvo
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;

    using Garlario.IoTClient.Common.Services.Serialization;
    using Garlario.IoTClient.Plugins.ConfigurationManagement.Contracts;
    using Garlario.IoTClient.Plugins.ConfigurationManagement.Contracts.Models;
    using Garlario.IoTClient.ReportingModule.Contracts;

    using Microsoft.Extensions.Configuration;

    using Garlario.MAP.Contracts.Services.Logging;

    using IMessageBus = Garlario.IoTClient.Common.Contracts.IMessageBus;
    using MessageType = Garlario.IoTClient.ReportingModule.Contracts.MessageType;

    internal class SoftwareSender : IConfigurationSoftwareSender
    {
        private readonly IConfigurationManagementRepository _repository;
        private readonly IMessageBus _messageBus;
        private readonly ISoftwareFinder _softwareFinder;
        private readonly IConfiguration _configuration;
        private readonly ILoggingChannel _loggingChannel;

        internal SoftwareSender(
            [NotNull] IConfigurationManagementRepository repository,
            [NotNull] IMessageBus messageBus,
            [NotNull] ISoftwareFinder softwareFinder,
            [NotNull] IConfiguration configuration,
            [NotNull] ILoggingChannelFactory loggingChannelFactory)
        {
            _repository = repository;
            _messageBus = messageBus;
            _softwareFinder = softwareFinder;
            _configuration = configuration;
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(SoftwareSender));
        }

        public void Send()
        {
            // Keys use the colon-separated section syntax of Microsoft.Extensions.Configuration,
            // and a missing key reads as null.
            var instrumentPlatform = _configuration["IoTClient:Configuration:Platform"];
            var instrumentSerialNumber = _configuration["IoTClient:Configuration:SerialNumber"];
            var instrumentSize = _configuration["IoTClient:Configuration:InstrumentSize"];

            // A size of "0" is rejected like a missing value. Other non-numeric sizes pass this
            // check and make the int.Parse below throw a FormatException out of Send.
            if (string.IsNullOrEmpty(instrumentPlatform) ||
                string.IsNullOrEmpty(instrumentSerialNumber) ||
                string.IsNullOrEmpty(instrumentSize) || instrumentSize == "0")
            {
                _loggingChannel.Log(() => "Instrument Platform Or Size Or Serial No is Null",
                    Severity.Warning);
                return;
            }

            // InstrumentId is replaced before the message is built, and it stays set even if
            // publishing later fails. For example, size "96" parses to 96 under the invariant
            // culture.
            _repository.InstrumentId = new InstrumentId(
                instrumentPlatform,
                instrumentSerialNumber,
                int.Parse(instrumentSize, CultureInfo.InvariantCulture));

            var softwarePackages = new List<SoftwarePackage>();
            var fluentEvoSoftware =
                _softwareFinder.Get(PlatformType.FluentEvo);
            // When no packages are found, the list stays empty and an empty package list is still
            // reported.
            if (fluentEvoSoftware.Any())
            {
                softwarePackages.AddRange(fluentEvoSoftware);
            }

            var softwareInfo =
                new SoftwareInfo(_repository.InstrumentId, softwarePackages);

            var payload = new ReportingPayload(
                JsonSerializerWrapper.SerializeToUtf8Bytes(softwareInfo),
                "Software Info",
                1);
            var message = new ReportingMessage(
                Guid.NewGuid(),
                MessageType.SystemConfiguration,
                ContentType.Json,
                Priority.Medium,
                DateTimeOffset.UtcNow,
                payload);

            // Publishing comes first. The repository is updated and saved only after Publish
            // returns, so a throwing publish leaves Data and SoftwareInfo as they were.
            _messageBus.Publish(nameof(ReportingMessage), message);

            _repository.Data = softwarePackages;
            _repository.SoftwareInfo = softwareInfo;
            _repository.SaveChanges();
        }
    }
}
