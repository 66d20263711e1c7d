/*
 * Logging contract whose messages come as delegates, so an implementation decides whether and when
 * to build the text; overloads add an activity id, a callback that fills an IDataBuilder, and a
 * severity that defaults to Debug.
 */
using System;

namespace Garlario.MAP.Contracts.Services.Logging
{
    public interface ILoggingChannel
    {
        void Log(Func<string> messageProvider, Severity severity = Severity.Debug);
        void Log(Func<string> messageProvider, Action<IDataBuilder> dataProvider, Severity severity = Severity.Debug);
        void Log(Func<string> messageProvider, ActivityId activityId, Severity severity = Severity.Debug);
        void Log(Func<string> messageProvider, ActivityId activityId, Action<IDataBuilder> dataProvider, Severity severity = Severity.Debug);
        void LogException(Func<string> messageProvider, Exception exception);
    }
}
