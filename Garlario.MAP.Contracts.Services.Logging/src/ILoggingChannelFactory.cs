/*
 * Disposable factory that hands out an ILoggingChannel for a given type.
 */
using System;

namespace Garlario.MAP.Contracts.Services.Logging
{
    public interface ILoggingChannelFactory : IDisposable
    {
        ILoggingChannel CreateChannel(Type type);
    }
}
