/*
 * Wraps a SemaphoreSlim that starts closed behind ISemaphoreSlimWrapper and forwards waits,
 * releases and disposal unchanged.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Garlario.IoTClient.Common.Util.Wrappers
{
    /// <summary>
    /// Wrapper for <see cref="SemaphoreSlim"/>.
    /// </summary>
    public sealed class SemaphoreSlimWrapper : ISemaphoreSlimWrapper
    {
        private readonly SemaphoreSlim _internalSemaphoreSlim;

        /// <summary>
        /// The default constructor.
        /// </summary>
        public SemaphoreSlimWrapper()
        {
            // Zero free slots and a maximum of one: WaitAsync waits until some caller calls
            // Release, the timed overload returns false if the timeout passes first, and a second
            // Release before any wait consumes the first throws SemaphoreFullException.
            _internalSemaphoreSlim = new SemaphoreSlim(0, 1);
        }

        /// <inheritdoc />
        public Task<bool> WaitAsync(TimeSpan timeout, CancellationToken cancellationToken) => _internalSemaphoreSlim.WaitAsync(timeout, cancellationToken);

        /// <inheritdoc />
        public Task WaitAsync(CancellationToken cancellationToken) => _internalSemaphoreSlim.WaitAsync(cancellationToken);

        /// <inheritdoc />
        public void Release() => _internalSemaphoreSlim.Release();

        /// <inheritdoc />
        public void Dispose() => _internalSemaphoreSlim?.Dispose();
    }
}
