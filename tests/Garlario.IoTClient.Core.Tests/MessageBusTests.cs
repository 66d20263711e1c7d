/*
 * Checks the topic-based MessageBus: which subscribers a publish reaches, when a new subscription
 * replaces an earlier one or joins it, and prefix lookup of topics. Handlers are instance or
 * static methods of this test class that collect messages into lists, so each test can tell
 * subscribers apart by the object that owns them.
 */
namespace Garlario.IoTClient.Core.Tests;

public class MessageBusTests
{
    private readonly List<object> _received = new();

    /// <summary>
    /// Static, so it outlives test instances; only the static-handler test writes to it.
    /// </summary>
    private static readonly List<object> StaticallyReceived = new();

    private void Handle(object message) => _received.Add(message);

    private static void HandleStatically(object message) => StaticallyReceived.Add(message);

    [Fact]
    public void PublishReachesSubscribersUntilTheTopicIsUnsubscribed()
    {
        var bus = new MessageBus.MessageBus();
        // A second instance of the same class, so its Handle differs from this one's only by
        // target object.
        var other = new MessageBusTests();
        bus.Subscribe("ReportingMessage", Handle);
        bus.Subscribe("ReportingMessage", other.Handle);
        bus.Subscribe("ReconnectToCloud", Handle);

        bus.Publish("ReportingMessage", "first");
        // No one subscribes to this topic, so the publish is expected to be dropped without error.
        bus.Publish("Unknown", "lost");
        // Unsubscribe takes only a topic, so whatever handler remains on ReportingMessage stops
        // receiving.
        bus.Unsubscribe("ReportingMessage");
        bus.Publish("ReportingMessage", "second");
        bus.Publish("ReconnectToCloud", "third");

        // The second subscriber of the same class replaced the first one on that topic.
        Assert.Equal(new object[] { "third" }, _received);
        Assert.Equal(new object[] { "first" }, other._received);
    }

    [Fact]
    public void AStaticHandlerJoinsATopicAndAHandlerMaySubscribeWhilePublishing()
    {
        var bus = new MessageBus.MessageBus();
        var later = new MessageBusTests();
        bus.Subscribe("Start", message =>
        {
            _received.Add(message);
            // Subscribing from inside a handler during a publish must not fail. The lambda keeps
            // receiving, and the new handler receives from the next publish on, so later gets only
            // the second message.
            bus.Subscribe("Start", later.Handle);
        });
        // A static handler has no owner object; it is added beside the lambda and does not replace
        // it.
        bus.Subscribe("Start", HandleStatically);

        bus.Publish("Start", "first");
        bus.Publish("Start", "second");

        Assert.Equal(new object[] { "first", "second" }, _received);
        Assert.Equal(new object[] { "second" }, later._received);
        Assert.Equal(new object[] { "first", "second" }, StaticallyReceived);
    }

    [Fact]
    public void GetTopicsStartsWithMatchesThePrefixIgnoringCase()
    {
        var bus = new MessageBus.MessageBus();
        bus.Subscribe("PluginA.Start", Handle);
        bus.Subscribe("PluginB.Start", Handle);
        bus.Subscribe("Other", Handle);

        // The lower-case prefix matches both plugin topics. Their order is not fixed, hence the
        // sort.
        Assert.Equal(new[] { "PluginA.Start", "PluginB.Start" }, bus.GetTopicsStartsWith("plugin").OrderBy(t => t));
    }
}
