/*
 * Exception raised when an expected registry value is absent, with the standard set of
 * constructors.
 */
using System;
using System.Runtime.Serialization;

namespace Garlario.IoTClient.Plugins.ConfigurationManagement.Adapter
{
    [Serializable]
    public class RegistryValueMissingException : Exception
    {
        public RegistryValueMissingException()
        {
        }

        public RegistryValueMissingException(string message)
            : base(message)
        {
        }

        public RegistryValueMissingException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Serialization constructor used when a serialized instance is restored, matching the
        /// Serializable attribute.
        /// </summary>
        protected RegistryValueMissingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
