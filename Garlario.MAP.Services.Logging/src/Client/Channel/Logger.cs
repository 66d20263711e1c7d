/*
 * Holds a single process-wide logging channel factory. Initialize must be called once before
 * Instance is read. It builds a LoggingChannelFactory from the given configuration, or from a
 * default LoggingConfiguration when null is passed.
 */
using Garlario.MAP.Contracts.Services.Logging;
using Garlario.MAP.Contracts.Services.Logging.Configuration;
using Garlario.MAP.Contracts.Services.Logging.Exceptions;

namespace Garlario.MAP.Services.Logging.Client.Channel
{
    public static class Logger
    {
        private static ILoggingChannelFactory _instance;

        public static ILoggingChannelFactory Instance
        {
            get
            {
                if (_instance == null)
                {
                    throw new LoggingInitializeException($"Please call {nameof(Logger)}.{nameof(Initialize)} first.");
                }

                return _instance;
            }

            // The internal setter lets code in this assembly replace or clear the factory without
            // the already-initialized check in Initialize.
            internal set => _instance = value;
        }   

        public static ILoggingChannelFactory Initialize(LoggingConfiguration configuration)
        {
            if (_instance != null)
            {
                throw new LoggingInitializeException("Logging is already initialized.");
            }

            _instance = new LoggingChannelFactory(configuration ?? new LoggingConfiguration());
            return _instance;
        }
    }
}
