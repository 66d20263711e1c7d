/*
 * Serves the gRPC introspect call by passing the request onto the message bus and waiting for the
 * matching reply. GetIntrospectData checks registration and the GUID id, subscribes to a topic for
 * this request and enforces the concurrency cap. It then publishes a ReportingMessage through
 * SendMessage and polls until the reply handler sets _requestCompleted or the call is cancelled.
 * HandelIncomingOneViewResponse parses the reply and maps it through MapResponseToProto into the
 * result that the waiting call returns.
 */
namespace Garlario.IoTClient.Plugins.OneView.GrpcServices;

using System.Globalization;
using global::OneView;
using Common.Contracts;
using Contracts;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using IoTClient.OneViewModule.Contracts;
using IoTClient.ReportingModule.Contracts;
using MAP.Contracts.Services.Logging;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Status = global::OneView.Status;

/// <summary>
///     Grpc service implementation.
/// </summary>
internal class OneViewGrpcService : OneViewService.OneViewServiceBase
{
    /// <summary>
    /// Polling interval in milliseconds for the wait loop, so a reply is noticed up to about half a
    /// second after it arrives.
    /// </summary>
    private const int DelayToMonitorIncomingMessage = 500;
    private const int AbsoluteMaxRequest = 100;
    private readonly int _allowedMaxConcurrentRequests;
    private readonly IConfiguration _configuration;
    private readonly ILoggingChannel _loggerChannel;
    private readonly IMessageBus _messageBus;
    /// <summary>
    /// Set by the reply handler and read by the polling loop in GetIntrospectData; it is what ends
    /// the wait when a reply arrives.
    /// </summary>
    private bool _requestCompleted;

    /// <summary>
    ///     Initializes a new instance of the <see cref="OneViewGrpcService" /> class.
    /// </summary>
    /// <param name="messageBus">Instance of MessageBus of the Core.</param>
    /// <param name="channelFactory">Instance of channel factory.</param>
    /// <param name="configuration">Instance of configuration.</param>
    public OneViewGrpcService(IMessageBus messageBus, ILoggingChannelFactory channelFactory, IConfiguration configuration)
    {
        _messageBus = messageBus;
        _configuration = configuration;
        _loggerChannel = channelFactory.CreateChannel(typeof(OneViewGrpcService));
        var maxAllowedRequest = _configuration.GetValue<int>("OneViewAllowedMaxRequests");
        // Caps the configured limit at 100. A missing or zero setting yields zero, and then the
        // concurrent-request check in GetIntrospectData rejects every request.
        _allowedMaxConcurrentRequests = maxAllowedRequest > AbsoluteMaxRequest ? AbsoluteMaxRequest : maxAllowedRequest;
    }

    /// <summary>
    ///     Get introspect data.
    /// </summary>
    /// <param name="request">Introspect data request.</param>
    /// <param name="context">Grpc server context.</param>
    /// <returns>Requested introspect information.</returns>
    public override async Task<IntrospectDataResponseProto> GetIntrospectData(IntrospectDataProto request, ServerCallContext context)
    {
        // A missing setting reads as false, so an unconfigured client refuses every call with
        // Unavailable before anything is subscribed.
        if (!_configuration.GetValue<bool>("IoTClient:Configuration:HasRegistered"))
        {
            throw new RpcException(new Grpc.Core.Status(StatusCode.Unavailable, "IoT Client is not registered"));
        }

        // Format "D" accepts only the hyphenated 36-character form, such as
        // 3f2504e0-4f89-11d3-9a0c-0305e82c3301; braces or 32 bare digits fail here and get an
        // InvalidRequest reply rather than an exception.
        if (!Guid.TryParseExact(request.Id, "D", out var requestMessageId))
        {
            _loggerChannel.Log(() => "The message Id is invalid; It must be in GUID format.", Severity.Warning);
            return new IntrospectDataResponseProto { Status = Status.InvalidRequest, Message = "The message Id is invalid; It must be in GUID format." };
        }

        // Each request gets its own topic named from its id, and the shared prefix lets the
        // concurrency check below count open requests.
        var topicName = string.Format(CultureInfo.InvariantCulture, "IntrospectData-{0}", requestMessageId.ToString("D", CultureInfo.InvariantCulture));
        // Returned unchanged if the call is cancelled before any reply reaches the subscription.
        var result = new IntrospectDataResponseProto { Status = Status.InvalidRequest };

        // The handler replaces result and sets the completion flag; subscribing before the limit
        // check means this request counts itself.
        _messageBus.Subscribe(topicName, (response) => { result = HandelIncomingOneViewResponse(response, requestMessageId); });
        // With a limit of 5, five open requests pass, and the sixth sees a count of 6 and is
        // rejected once its topic is removed.
        if (_messageBus.GetTopicsStartsWith("IntrospectData").Count > _allowedMaxConcurrentRequests)
        {
            _messageBus.Unsubscribe(topicName);
            _loggerChannel.Log(() => "Max concurrent requests exceeded", Severity.Warning);
            throw new RpcException(new Grpc.Core.Status(StatusCode.OutOfRange, "Too Many Requests"));
        }

        SendMessage(requestMessageId, request);

        while (!context.CancellationToken.IsCancellationRequested && !_requestCompleted)
        {
            await Task.Delay(DelayToMonitorIncomingMessage);
        }

        // The topic is removed after a reply, a mismatched id or a cancellation alike, so it no
        // longer counts toward the limit.
        _messageBus.Unsubscribe(topicName);

        return result;
    }

    /// <summary>
    /// The incoming object's text is parsed as JSON and its Payload text becomes UTF-8 bytes; the
    /// data is mapped before the id check, so a mismatched reply still carries it back.
    /// </summary>
    private IntrospectDataResponseProto HandelIncomingOneViewResponse(object incomingResponse, Guid requestMessageId)
    {
        IncomingIntrospectData responseMessage;
        try
        {
            responseMessage = JsonConvert.DeserializeObject<IncomingIntrospectData>(incomingResponse.ToString()!)!;
            var payloadBytes = System.Text.Encoding.UTF8.GetBytes(responseMessage.Payload.ToString()!);
            var introspectDataProto = MapResponseToProto(new IntrospectData(responseMessage.Id, responseMessage.Timestamp, responseMessage.PayloadVersion, responseMessage.PayloadType, payloadBytes));

            if (!responseMessage.Id.Equals(requestMessageId))
            {
                _loggerChannel.Log(() => $"The MessageID of the request '{requestMessageId}' does not match the MessageID of the response '{responseMessage.Id}'.", Severity.Error);
                return new IntrospectDataResponseProto
                {
                    Status = Status.InvalidRequest,
                    Message = "MessageID miss match. ID of response message does not match ID from request message.", IntrospectData = introspectDataProto
                };
            }

            return new IntrospectDataResponseProto { Status = Status.Ok, IntrospectData = introspectDataProto };
        }
        finally
        {
            // Runs even when parsing throws, so the waiting call stops polling and returns its
            // default InvalidRequest result.
            _requestCompleted = true;
        }
    }

    private void SendMessage(Guid messageId, IntrospectDataProto request)
    {
        // The request's id, timestamp and payload are reused; the payload ByteString is copied out
        // to a byte array.
        var message = new ReportingMessage(messageId,
                                           MessageType.Command,
                                           ContentType.Json,
                                           Priority.Low,
                                           Convert(request.Timestamp),
                                           new ReportingPayload(request.Payload.ToByteArray(), request.PayloadType, request.PayloadVersion));

        _messageBus.Publish("ReportingMessage", message);
    }

    private static IntrospectDataProto MapResponseToProto(IntrospectData response)
    {
        var timestamp = Timestamp.FromDateTimeOffset(response.Timestamp);
        return new IntrospectDataProto
        {
            Id = response.Id.ToString(),
            PayloadVersion = response.PayloadVersion,
            Payload = ByteString.CopyFrom(response.Payload),
            PayloadType = response.PayloadType,
            Timestamp = timestamp
        };
    }

    private static DateTimeOffset Convert(Timestamp timestamp)
    {
        // Copies only Seconds and Nanos; ToDateTime yields a UTC DateTime, which converts to a
        // DateTimeOffset with zero offset.
        return new Timestamp { Nanos = timestamp.Nanos, Seconds = timestamp.Seconds }.ToDateTime();
    }
}
