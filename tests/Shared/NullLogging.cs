/*
 * A DispatchProxy that acts as both factory and channel: CreateChannel returns a new proxy
 * channel, and every other call, including Log, returns null and does nothing.
 */
using System.Reflection;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.Tests.Shared;

/// <summary>Logging factory whose channels drop every message.</summary>
public class NullLogging : DispatchProxy
{
    public static ILoggingChannelFactory Factory => Create<ILoggingChannelFactory, NullLogging>();

    protected override object? Invoke(MethodInfo? method, object?[]? args) =>
        method?.Name == nameof(ILoggingChannelFactory.CreateChannel) ? Create<ILoggingChannel, NullLogging>() : null;
}
