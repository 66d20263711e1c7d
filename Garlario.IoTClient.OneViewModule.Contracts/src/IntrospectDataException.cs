/*
 * Exception type for introspect-data failures, built from a message alone or with an inner
 * exception.
 */
using System;
using System.Runtime.Serialization;

namespace Garlario.IoTClient.OneViewModule.Contracts
{
    [Serializable]
    public class IntrospectDataException : Exception
    {
        public IntrospectDataException(string message)
            : base(message)
        {
        }

        public IntrospectDataException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// This constructor, together with [Serializable], lets the exception be rebuilt from
        /// SerializationInfo.
        /// </summary>
        protected IntrospectDataException(SerializationInfo info, StreamingContext context) 
            : base(info, context)
        {
        }
    }
}
