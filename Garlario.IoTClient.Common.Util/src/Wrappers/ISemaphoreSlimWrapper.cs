/*
 * Async semaphore: WaitAsync with a timeout yields whether entry was granted; Release gives an
 * entry back.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Garlario.IoTClient.Common.Util.Wrappers
{
    public interface ISemaphoreSlimWrapper : IDisposable
    {
        Task<bool> WaitAsync(TimeSpan timeout, CancellationToken cancellationToken);

        Task WaitAsync(CancellationToken cancellationToken);

        void Release();
    }
}
