using System;
using System.Collections.Generic;

namespace Garlario.IoTClient.Common.Contracts
{
    public interface IMessageBus
    {
        /// <summary>
        /// Message is untyped object; subscribers must cast it to the type the publisher sent.
        /// </summary>
        void Publish(string topic, object message);
        
        /// <summary>
        ///     Subscribes client to specified topic.
        /// </summary>
        /// <param name="topic">Topic name</param>
        /// <param name="handler">Handler</param>
        void Subscribe(string topic, Action<object> handler);
        
        /// <summary>
        ///     Unsubscribes client from specified topic.
        /// </summary>
        /// <param name="topic">Topic name</param>
        void Unsubscribe(string topic);

        /// <summary>
        /// Returns the names of registered topics whose names begin with the given prefix.
        /// </summary>
        IList<string> GetTopicsStartsWith(string startsWith);
    }
}
