/*
 * Exception for failed client operations, where each constructor only forwards to the matching
 * base Exception constructor and adds no fields.
 */
using System;
using System.Runtime.Serialization;

namespace Garlario.IoTClient.ConfigurationModule.Contracts.Exceptions
{
    [Serializable]
    public class ClientOperationFailedException : Exception
    {
        public ClientOperationFailedException(string message) : base(message)
        {
        }

        /// <summary>
        /// Keeps the original exception as InnerException, so the underlying cause is preserved.
        /// </summary>
        public ClientOperationFailedException(string message, Exception inner) : base(message, inner)
        {
        }

        protected ClientOperationFailedException(
            SerializationInfo info,
            StreamingContext context) : base(info, context)
        {
        }
    }
}
