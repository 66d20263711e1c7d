/*
 * Thrown when the configuration XML itself cannot be read; it wraps the underlying exception as
 * its inner exception.
 */
namespace Garlario.CID.API.Shared.Configuration
{
    using System;

    public class ConfigurationDeserializationException : ConfigurationException
    {
        public ConfigurationDeserializationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
