/*
 * Narrow logging contract, given to observer containers, that takes a message delegate, a data
 * callback and a severity.
 */
using System;

namespace Garlario.MAP.Contracts.Services.Logging.ObserverHandler
{
    public interface IObserverLogging
    {
        void Log(
            Func<string> messageProvider,
            Action<IDataBuilder> dataProvider,
            Severity severity);
    }
}
