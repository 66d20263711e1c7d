using System;
using System.Threading.Tasks;
using Grpc.Core;
using Microsoft.AspNetCore.Authorization;
using Garlario.IoTClient.ReportingModule.Contracts;
using Garlario.MAP.Common.Units.Guards;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoTClient.Core.Reporting.GrpcServices;

/// <summary>
///     Reporting gRPC service.
/// </summary>
[Authorize]
public class ReportingGrpcService : CoreReporting.ReportingService.ReportingServiceBase
{
    private readonly IReporting _reporting;
    private readonly ILoggingChannel _loggingChannel;

    /// <summary>
    ///     Initializes a new instance of the <see cref="ReportingGrpcService" /> class.
    /// </summary>
    /// <param name="reporting">The <see cref="IReporting" />.</param>
    /// <param name="loggingChannelFactory">The core logging channel factory to create channels for logging.</param>
    /// <exception cref="ArgumentNullException">Thrown when <paramref name="loggingChannelFactory" /> is null.</exception>
    public ReportingGrpcService(
        IReporting reporting,
        [NotNull] ILoggingChannelFactory loggingChannelFactory)
    {
        // Only the factory is checked here; a null reporting is accepted and fails later at the
        // first Report call.
        ArgumentNullException.ThrowIfNull(loggingChannelFactory);

        _loggingChannel = loggingChannelFactory.CreateChannel(typeof(ReportingGrpcService));
        _reporting = reporting;
    }

    public override async Task Report(
        IAsyncStreamReader<CoreReporting.ReportingMessage> requestStream,
        IServerStreamWriter<CoreReporting.ReportingResult> responseStream,
        ServerCallContext context)
    {
        // Read messages sent by the client
        await foreach (var message in requestStream.ReadAllAsync())
        {
            // Only the hyphenated 36-character "D" form is accepted, so braced, parenthesized or
            // unhyphenated GUIDs are rejected even though they are valid GUIDs.
            if (!Guid.TryParseExact(message.Id, "D", out var guid))
            {
                // The invalid Id is echoed back as sent so the client can still match the failure
                // to its message.
                await responseStream.WriteAsync(new CoreReporting.ReportingResult
                {
                    Id = message.Id,
                    Status = CoreReporting.ReportingStatus.Failed,
                    Message = $"The message Id is invalid; It must be in GUID format."
                });
                // A bad Id fails only this message; the stream keeps reading so later messages are
                // still processed.
                continue;
            }

            // Conversion and reporting errors are caught per message so one failure never ends the
            // call; each message gets exactly one result.
            try
            {
                // Grpc message.Payload
                var reportingPayload = new ReportingPayload(
                    message.Payload.ToByteArray(),
                    message.PayloadType,
                    message.PayloadVersion);
                var reportingMessage = new ReportingMessage(
                    guid,
                    (MessageType)message.MessageType,
                    (ContentType)message.ContentType,
                    (Priority)message.Priority,
                    message.Timestamp.ToDateTimeOffset(),
                    reportingPayload);

                // Report the reporting message
                var result = _reporting.Report(reportingMessage);

                // Write/Send the result back to the client with the Id that was in the original reporting messge
                await responseStream.WriteAsync(
                    new CoreReporting.ReportingResult
                    {
                        Id = result.Id.ToString(),
                        Status = (CoreReporting.ReportingStatus)result.Status
                    });
            }
            catch (Exception ex)
            {
                // The exception is logged before the reply is written, so it is recorded even if
                // writing the failure result throws and ends the stream.
                _loggingChannel.LogException(() => "Cannot process the ReportingMessage", ex);

                // Write/Send failure result back to the client with the Id from the original reporting message
                await responseStream.WriteAsync(
                    new CoreReporting.ReportingResult
                    {
                        Id = message.Id,
                        Status = CoreReporting.ReportingStatus.Failed,
                        Message = ex.Message
                    });
            }
        }
    }
}
