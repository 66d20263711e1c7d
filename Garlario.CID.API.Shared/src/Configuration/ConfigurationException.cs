/*
 * Base exception for configuration errors. The deserialization exceptions derive from it, so one
 * catch block handles them all.
 */
namespace Garlario.CID.API.Shared.Configuration
{
    using System;

    public class ConfigurationException: Exception
    {
        public ConfigurationException(string message)
            : base(message)
        {
        }

        public ConfigurationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
