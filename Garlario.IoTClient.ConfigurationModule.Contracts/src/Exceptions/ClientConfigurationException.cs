/*
 * Exception for configuration errors, where each constructor only forwards to the matching base
 * Exception constructor.
 */
using System;
using System.Runtime.Serialization;

namespace Garlario.IoTClient.ConfigurationModule.Contracts.Exceptions
{
    [Serializable]
    public class ClientConfigurationException : Exception
    {
        public ClientConfigurationException(string message) : base(message)
        {
        }

        public ClientConfigurationException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Called when a serialized instance is rebuilt, and works together with the Serializable
        /// attribute.
        /// </summary>
        protected ClientConfigurationException(
            SerializationInfo info,
            StreamingContext context) : base(info, context)
        {
        }
    }
}
