using System;

namespace Garlario.IoTClient.Core.Domain
{
    /// <summary>
    /// The exception class for the client's configuration data.
    /// </summary>
    [Serializable]
    public class ConfigurationDataException : Exception
    {
        /// <summary>
        /// Instantiates an <see cref="ConfigurationDataException"/>.
        /// </summary>
        public ConfigurationDataException()
        { }

        /// <summary>
        /// Instantiates an <see cref="ConfigurationDataException"/> using the associated message.
        /// </summary>
        /// <param name="message">Message to be associated with this exception.</param>
        public ConfigurationDataException(string message)
            : base(message)
        { }

        /// <summary>
        /// Instantiates an <see cref="ConfigurationDataException"/> using the associated message and inner <see cref="Exception"/>.
        /// </summary>
        /// <param name="message">Message to be associated with this exception</param>
        /// <param name="innerException">Inner <see cref="Exception"/> being encapsulated</param>
        public ConfigurationDataException(string message, Exception innerException)
            : base(message, innerException)
        { }
    }
}
