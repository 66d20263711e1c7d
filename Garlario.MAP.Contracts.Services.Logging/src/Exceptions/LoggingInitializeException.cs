/*
 * An Exception subclass whose only constructor passes its message to the base Exception.
 */
using System;

namespace Garlario.MAP.Contracts.Services.Logging.Exceptions
{
    public class LoggingInitializeException : Exception
    {
        public LoggingInitializeException(string message) : base(message)
        {
        }
    }
}
