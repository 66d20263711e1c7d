namespace Garlario.IoTClient.Core.MessageBus
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Garlario.IoTClient.Common.Contracts;

    class MessageBus : IMessageBus
    {
        private readonly Dictionary<string, List<Action<object>>> _subscribers =
            new Dictionary<string, List<Action<object>>>();

        private readonly object _lock = new object();

        public void Subscribe(string topic, Action<object> handler)
        {
            lock (_lock)
            {
                if (!_subscribers.TryGetValue(topic, out var handlers))
                {
                    handlers = new List<Action<object>>();
                    _subscribers[topic] = handlers;
                }

                // A topic keeps at most one handler per target type: subscribing again from an
                // object of the same class replaces the earlier handler. A static method handler
                // has a null Target and is never replaced this way.
                var sameHandler = handlers.FirstOrDefault(d => d.Target != null && handler.Target != null && d.Target.GetType() == handler.Target.GetType());
                if (sameHandler != null)
                {
                    handlers.Remove(sameHandler);
                }

                handlers.Add(handler);
            }
        }

        public void Unsubscribe(string topic)
        {
            lock (_lock)
            {
                // Removes the whole topic with all its handlers, not a single handler.
                var topicEntry = _subscribers.FirstOrDefault(d => d.Key == topic);
                if (topicEntry.Key != null)
                {
                    _subscribers.Remove(topicEntry.Key);
                }
            }
        }

        public void Publish(string topic, object message)
        {
            List<Action<object>> handlers;
            lock (_lock)
            {
                if (!_subscribers.TryGetValue(topic, out handlers))
                {
                    return;
                }

                // Handlers run synchronously while the lock is held; they are enumerated from a
                // snapshot, so a handler may subscribe or unsubscribe on the same topic.
                foreach (var handler in handlers.ToList())
                {
                    handler(message);
                }
            }
        }

        public IList<string> GetTopicsStartsWith(string startsWith)
        {
            lock (_lock)
            {
                // Prefix match ignores case, although topic keys themselves are case-sensitive.
                return _subscribers.Where(d => d.Key.StartsWith(startsWith, StringComparison.InvariantCultureIgnoreCase)).Select(d=>d.Key).ToList();
            }
        }
    }
}
