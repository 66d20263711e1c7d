/*
 * Picks one connection to a logging service at construction and hands it to every channel it
 * creates. When the configuration asks for in-process logging, it needs exactly one data store,
 * signing service and key generator; otherwise it connects over the default named pipe and ignores
 * those arguments. Each channel gets its own LoggingServiceClient over the shared connection and a
 * name derived from a type. The constructor registers a channel for Activity, and Dispose clears
 * that registration before disposing the connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garlario.MAP.Common.Units.Guards;
using Garlario.MAP.Contracts.Services.Cryptography;
using Garlario.MAP.Contracts.Services.DataStore;
using Garlario.MAP.Contracts.Services.DependencyInjection;
using Garlario.MAP.Contracts.Services.Logging;
using Garlario.MAP.Contracts.Services.Logging.Exceptions;
using Garlario.MAP.Contracts.Services.TimeService;
using Garlario.MAP.Services.Logging.Client.ServiceClient;
using Garlario.MAP.Services.Logging.Service;

namespace Garlario.MAP.Services.Logging.Client.Channel
{
    [PartExport(typeof(ILoggingChannelFactory))]
    internal sealed class LoggingChannelFactory : ILoggingChannelFactory
    {
        private readonly ILoggingServiceConnection _connection;

        public LoggingChannelFactory(IEnumerable<IDataStore> dataStores, IEnumerable<LoggingConfiguration> configurations,
            IEnumerable<ISigningService> signingServices, IEnumerable<IKeyGenerator> keyGenerators, ITimeService timeService)
        {
            // SingleOrDefault throws if more than one configuration is supplied; with none, a
            // configuration built with false is used. This line sits outside the try block, so its
            // errors are not wrapped.
            Configuration = configurations.SingleOrDefault() ?? new LoggingConfiguration(false);

            try
            {
                if(Configuration.UseInProcessLogging)
                {
                    // Each of these throws ArgumentException when its sequence is empty, and it
                    // throws InvalidOperationException when the sequence holds several items; the
                    // catch below wraps both.
                    var dataStore = GetSingleOrThrow(dataStores, typeof (IDataStore));
                    var signingService = GetSingleOrThrow(signingServices, typeof (ISigningService));
                    var keyGenerator = GetSingleOrThrow(keyGenerators, typeof (IKeyGenerator));

                    _connection = new InProcessServiceConnection(dataStore, Configuration, signingService, keyGenerator, timeService);
                }
                else
                {
                    _connection = new NamedPipeServiceConnection(NamedPipeServiceConnection.DefaultPipeName, new ApplicationInfoAppender(Configuration));
                }

                // This must run after _connection is assigned, because CreateChannel passes
                // _connection to the new service client.
                Contracts.Services.Logging.Activity.SetLoggingChannel(CreateChannel(typeof (Contracts.Services.Logging.Activity)));
            }
            catch(Exception exception)
            {
                // Any failure here, including a missing or duplicated dependency, is written to
                // the event log and rethrown as LoggingUnavailableException with the original as
                // its inner exception.
                EventLogWriter.WriteException("Exception while creating the logging channel factory", exception);
                throw new LoggingUnavailableException(exception.Message, exception);
            }
        }

        private static T GetSingleOrThrow<T>(IEnumerable<T> parameters, Type interfaceType) where T : class
        {
            var parameter = parameters.SingleOrDefault();
            if (parameter == null)
            {
                throw new ArgumentException($"The argument {nameof(parameters)} does not contain a single instance of the interface: {interfaceType.FullName} ", "parameterName");
            }

            return parameter;
        }

        public void Dispose()
        {
            CloseConnection();
        }

        public LoggingConfiguration Configuration { get; }

        /// <summary>
        /// Each call builds a new LoggingServiceClient, and all of them share the one connection; a
        /// null type fails the precondition.
        /// </summary>
        public ILoggingChannel CreateChannel(Type type)
        {
            PreCondition.AssertNotNull(type, nameof(type));

            var channelName = GetChannelName(type);
            var serviceClient = new LoggingServiceClient(Configuration, _connection);
            return new LoggingChannel(channelName, serviceClient);
        }

        private void CloseConnection()
        {
            // Detaches the channel registered in the constructor before the connection it writes
            // through is disposed.
            Contracts.Services.Logging.Activity.SetLoggingChannel(null);

            _connection?.Dispose();
        }

        /// <summary>
        /// For List&lt;int&gt;, the namespace becomes "System/Collections/Generic" and the name
        /// "List`1", and the argument names are appended, giving
        /// "System/Collections/Generic/List`1/Int32"; a type with no namespace yields "/Name".
        /// </summary>
        private static string GetChannelName(Type type)
        {
            var channelName = type.Namespace?.Replace('.', '/') + "/" + type.Name;

            if(type.IsGenericType)
            {
                var genericTypeArguments = type.GenericTypeArguments;
                channelName = channelName + "/" + string.Join("/", genericTypeArguments.Select(t => t.Name));
            }

            return channelName;
        }
    }
}
