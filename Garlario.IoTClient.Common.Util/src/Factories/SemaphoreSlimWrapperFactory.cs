/*
 * Hands out a new SemaphoreSlimWrapper per call, each starting with no free slot, so callers never
 * share a semaphore.
 */
using Garlario.IoTClient.Common.Util.Wrappers;

namespace Garlario.IoTClient.Common.Util.Factories
{
    /// <inheritdoc/>
    public class SemaphoreSlimWrapperFactory: ISemaphoreSlimWrapperFactory
    {
        /// <inheritdoc/>
        public ISemaphoreSlimWrapper CreateSemeSemaphoreSlimWrapper()
        {
             return new SemaphoreSlimWrapper();
        }
    }
}
