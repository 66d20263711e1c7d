/*
 * Tests OneViewGrpcService.GetIntrospectData in a plugin container that loads only OneViewPlugin.
 * The call publishes a ReportingMessage command on the bus and waits on an "IntrospectData-" topic
 * for its ID. Here a bus subscriber answers on that topic in place of the cloud. Both tests check
 * that the topic is gone after an answer or a cancel, and that calls are refused for unregistered
 * clients, bad IDs and too many open requests.
 */
using Garlario.IoTClient.Common.Contracts;
using Garlario.IoTClient.Plugins.OneView;
using Garlario.IoTClient.Plugins.OneView.GrpcServices;
using Garlario.IoTClient.ReportingModule.Contracts;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Newtonsoft.Json.Linq;
using OneView;

namespace Garlario.IoTClient.Plugins.Tests;

public class OneViewTests
{
    /// <summary>
    /// OneViewAllowedMaxRequests is 1, so a single open IntrospectData topic is enough to reach the
    /// limit.
    /// </summary>
    private static PluginContainer Start(bool registered = true) => PluginContainer.Start(new Dictionary<string, string?>
    {
        ["IoTClient:Configuration:HasRegistered"] = registered.ToString(),
        ["OneViewAllowedMaxRequests"] = "1"
    }, null, typeof(OneViewPlugin));

    /// <summary>
    /// The payload is UTF-8 "{}", which must reach the ReportingMessage unchanged.
    /// </summary>
    private static IntrospectDataProto Request(string id) => new()
    {
        Id = id, PayloadType = "Query", PayloadVersion = 1, Payload = ByteString.CopyFromUtf8("{}"), Timestamp = Timestamp.FromDateTime(DateTime.UtcNow)
    };

    [Fact]
    public async Task GetIntrospectData_sends_a_command_to_the_cloud_and_answers_with_its_reply()
    {
        using var plugins = Start();
        Assert.Contains(plugins.Container.ResolveAll<IPlugin>(), plugin => plugin is OneViewPlugin);
        var id = Guid.NewGuid();
        ReportingMessage? sent = null;
        // The reply is published from inside the subscriber, that is, while the service is still
        // publishing its command.
        plugins.Bus.Subscribe("ReportingMessage", message =>
        {
            sent = (ReportingMessage)message;
            // The IoT hub module publishes a cloud-to-device message's payload on the topic named by its MessageType.
            plugins.Bus.Publish($"IntrospectData-{id}", JObject.FromObject(new
            {
                Id = id, Timestamp = DateTimeOffset.UtcNow, PayloadVersion = 2, PayloadType = "Answer", Payload = "42"
            }));
        });

        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(30));
        // Bounded at 30 seconds, so a missing reply fails the test rather than hanging it.
        var response = await plugins.Service<OneViewGrpcService>().GetIntrospectData(Request(id.ToString()), new CallContext(timeout.Token));

        Assert.Equal(MessageType.Command, sent!.MessageType);
        Assert.Equal("{}", System.Text.Encoding.UTF8.GetString(sent.Payload));
        Assert.Equal(global::OneView.Status.Ok, response.Status);
        Assert.Equal(("Answer", "42"), (response.IntrospectData.PayloadType, response.IntrospectData.Payload.ToStringUtf8()));
        // After answering, the service must drop its topic for this request.
        Assert.Empty(plugins.Bus.GetTopicsStartsWith("IntrospectData"));

        // With a token already cancelled, the result is not checked; only that no topic is left
        // behind.
        await plugins.Service<OneViewGrpcService>().GetIntrospectData(Request(Guid.NewGuid().ToString()), new CallContext(new CancellationToken(true)));
        Assert.Empty(plugins.Bus.GetTopicsStartsWith("IntrospectData"));
    }

    [Fact]
    public async Task GetIntrospectData_refuses_unregistered_clients_bad_ids_and_too_many_open_requests()
    {
        using (var unregistered = Start(registered: false))
        {
            var refusal = await Assert.ThrowsAsync<RpcException>(() =>
                unregistered.Service<OneViewGrpcService>().GetIntrospectData(Request(Guid.NewGuid().ToString()), new CallContext()));
            Assert.Equal(StatusCode.Unavailable, refusal.StatusCode);
        }

        using var plugins = Start();
        var sent = 0;
        plugins.Bus.Subscribe("ReportingMessage", _ => sent++);
        var service = plugins.Service<OneViewGrpcService>();

        // A non-GUID ID gives an InvalidRequest status rather than an exception.
        var badId = await service.GetIntrospectData(Request("not-a-guid"), new CallContext());
        Assert.Equal(global::OneView.Status.InvalidRequest, badId.Status);

        // An unrelated IntrospectData topic takes the only allowed slot, so the next call fails
        // with OutOfRange. Neither refused call publishes a command, and only the test's own topic
        // remains.
        plugins.Bus.Subscribe($"IntrospectData-{Guid.NewGuid()}", _ => { });
        var tooMany = await Assert.ThrowsAsync<RpcException>(() => service.GetIntrospectData(Request(Guid.NewGuid().ToString()), new CallContext()));
        Assert.Equal(StatusCode.OutOfRange, tooMany.StatusCode);
        Assert.Equal(0, sent);
        Assert.Single(plugins.Bus.GetTopicsStartsWith("IntrospectData"));
    }
}
