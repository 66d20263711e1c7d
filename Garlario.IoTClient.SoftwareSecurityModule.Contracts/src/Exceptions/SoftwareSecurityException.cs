/*
 * Defines a serializable exception whose constructors all chain either to each other or to the
 * base Exception constructors. A message and an optional inner exception are passed through, and a
 * fixed token-error message is used when none is supplied.
 */
using System;
using System.Runtime.Serialization;

namespace Garlario.IoTClient.SoftwareSecurityModule.Contracts.Exceptions
{
    [Serializable]
    public class SoftwareSecurityException : Exception
    {
        public SoftwareSecurityException(string message)
            : this(message, null)
        {
        }

        public SoftwareSecurityException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Yields the fixed message with no inner exception, by going through the inner-only
        /// overload.
        /// </summary>
        public SoftwareSecurityException()
            : this((Exception) null)
        {
        }

        public SoftwareSecurityException(Exception inner)
            : base("Error getting software security token.", inner)
        {
        }

        protected SoftwareSecurityException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
