/*
 * An exception type that pairs a message with the exception that caused it.
 */
using System;

namespace Garlario.MAP.Contracts.Services.Logging.Exceptions
{
    public class LoggingUnavailableException : Exception
    {
        /// <summary>
        /// Both arguments go unchanged to the base Exception constructor.
        /// </summary>
        public LoggingUnavailableException(string message, Exception innerException) : base(message, innerException)
        {

        }
    }
}
