/*
 * A ServerCallContext for calling gRPC service methods directly in tests. Only the cancellation
 * token carries a value. Headers, trailers and auth are empty, the deadline is DateTime.MaxValue,
 * and creating a propagation token throws NotSupportedException.
 */
using Grpc.Core;

namespace Garlario.Tests.Shared;

/// <summary>The call context of a direct call to a gRPC service method: only its cancellation token is read.</summary>
internal sealed class CallContext(CancellationToken token = default) : ServerCallContext
{
    protected override string MethodCore => string.Empty;
    protected override string HostCore => string.Empty;
    protected override string PeerCore => string.Empty;
    protected override DateTime DeadlineCore => DateTime.MaxValue;
    /// <summary>
    /// A new Metadata is returned on each access, so nothing added to it is kept.
    /// </summary>
    protected override Metadata RequestHeadersCore => new();
    protected override CancellationToken CancellationTokenCore => token;
    protected override Metadata ResponseTrailersCore => new();
    protected override Status StatusCore { get; set; }
    protected override WriteOptions? WriteOptionsCore { get; set; }
    protected override AuthContext AuthContextCore => new(null, new());
    protected override ContextPropagationToken CreatePropagationTokenCore(ContextPropagationOptions? options) => throw new NotSupportedException();
    protected override Task WriteResponseHeadersAsyncCore(Metadata responseHeaders) => Task.CompletedTask;
}
