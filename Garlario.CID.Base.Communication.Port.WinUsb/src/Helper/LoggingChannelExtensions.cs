using System;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.CID.Base.Communication.Port.WinUsb.Helper
{
    /// <summary>
    /// Log overloads taking a ready message text instead of a message provider.
    /// </summary>
    public static class LoggingChannelExtensions
    {
        public static void Log(this ILoggingChannel loggingChannel, string message, Severity severity = Severity.Debug)
        {
            loggingChannel.Log(() => message, severity);
        }

        public static void Log(this ILoggingChannel loggingChannel, string message, Action<IDataBuilder> dataProvider,
            Severity severity = Severity.Debug)
        {
            loggingChannel.Log(() => message, dataProvider, severity);
        }
    }
}
