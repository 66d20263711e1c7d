/*
 * Reports the installed software of this instrument by publishing one SoftwareInfo message on the
 * message bus. It gets the product list from the software finder and the instrument identity from
 * configuration. It sends nothing, and only logs, when either one is missing.
 */
using Microsoft.Extensions.Configuration;
using Garlario.IoTClient.Common.Contracts;
using Garlario.IoTClient.Common.Services.Serialization;
using Garlario.IoTClient.Plugins.ConfigurationDataUploader.Contracts;
using Garlario.IoTClient.Plugins.ConfigurationDataUploader.DTO;
using Garlario.IoTClient.ReportingModule.Contracts;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoTClient.Plugins.ConfigurationDataUploader.Sender;

internal class SoftwareDataSender : ISoftwareDataSender
{
    private readonly ILoggingChannel _loggingChannel;
    private readonly IConfiguration _configuration;
    private readonly IMessageBus _messageBus;
    private readonly ISoftwareFinder _softwareFinder;

    public SoftwareDataSender(ILoggingChannelFactory loggingChannelFactory, IConfiguration configuration, IMessageBus messageBus, ISoftwareFinder softwareFinder)
    {
        _loggingChannel = loggingChannelFactory.CreateChannel(typeof(SoftwareDataSender));
        _configuration = configuration;
        _messageBus = messageBus;
        _softwareFinder = softwareFinder;
    }

    /// <summary>
    /// Sending installed Garlario software data over bus
    /// </summary>
    public void Send(PlatformTypes platformType)
    {
        // An empty product list ends the call before configuration is checked.
        var installedProducts = _softwareFinder.Get(platformType);

        if (installedProducts.Count == 0)
        {
            _loggingChannel.Log(() => "No installed Garlario software found. Upload of software data not possible.", Severity.Info);
            return;
        }

        // Registration data is needed because the message identifies the instrument by platform,
        // serial number and size.
        if (!TryGetValidInstrumentId(out InstrumentId instrumentId))
        {
            _loggingChannel.Log(() => "Instrument platform, size or serial number is null or empty.", Severity.Warning);
            _loggingChannel.Log(() => "Data is missing because of missing registration. Upload of software data not possible.", Severity.Warning);
            return;
        }

        // The instrument ID and product list are serialized to UTF-8 JSON and wrapped in a
        // low-priority SoftwareInfo message.
        var payload = new ReportingPayload(JsonSerializerWrapper.SerializeToUtf8Bytes(new SoftwareInfo(instrumentId, installedProducts)), "Software Info", version: 1);
        var telemetry = new ReportingMessage(Guid.NewGuid(), MessageType.SoftwareInfo, ContentType.Application, Priority.Low, DateTimeOffset.UtcNow, payload);

        _messageBus.Publish("ReportingMessage", telemetry);
        _loggingChannel.Log(() => "Software data successfully published to bus.", Severity.Info);
    }

    private bool TryGetValidInstrumentId(out InstrumentId instrumentId)
    {
        // All three values come from the IoTClient:Configuration section.
        var platform = _configuration["IoTClient:Configuration:Platform"];
        var serialNumber = _configuration["IoTClient:Configuration:SerialNumber"];
        var instrumentSize = _configuration["IoTClient:Configuration:InstrumentSize"];

        // A size of "0" is treated as unregistered, just like a missing value.
        if (string.IsNullOrEmpty(platform) ||
            string.IsNullOrEmpty(serialNumber) ||
            string.IsNullOrEmpty(instrumentSize) ||
            instrumentSize == "0")
        {
            instrumentId = new InstrumentId(string.Empty, string.Empty, 0);
            return false;
        }
        else
        {
            // Parsed with the invariant culture. A non-numeric size makes int.Parse throw, and
            // nothing in this method catches it, so the exception reaches the caller of Send.
            instrumentId = new InstrumentId(platform, serialNumber,
                int.Parse(instrumentSize, System.Globalization.CultureInfo.InvariantCulture));
            return true;
        }
    }
}
