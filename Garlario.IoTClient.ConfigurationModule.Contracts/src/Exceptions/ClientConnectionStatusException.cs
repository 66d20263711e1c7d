/*
 * Exception with a message and an optional inner exception, adding no fields or behaviour of its
 * own.
 */
using System;
using System.Runtime.Serialization;

namespace Garlario.IoTClient.ConfigurationModule.Contracts.Exceptions
{
    [Serializable]
    public class ClientConnectionStatusException : Exception
    {
        public ClientConnectionStatusException(string message) : base(message)
        {
        }

        public ClientConnectionStatusException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Needed alongside [Serializable] so the runtime can rebuild the exception from serialized
        /// data.
        /// </summary>
        protected ClientConnectionStatusException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
