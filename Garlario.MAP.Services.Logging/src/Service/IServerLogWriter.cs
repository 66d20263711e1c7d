/*
 * Contract for a disposable writer that processes string log entries.
 */
using System;

namespace Garlario.MAP.Services.Logging.Service
{
    public interface IServerLogWriter : IDisposable
    {
        void Process(string logEntry);
    }
}
