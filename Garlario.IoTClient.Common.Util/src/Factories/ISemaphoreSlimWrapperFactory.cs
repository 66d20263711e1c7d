/*
 * Hands out ISemaphoreSlimWrapper instances, the async semaphore abstraction.
 */
using Garlario.IoTClient.Common.Util.Wrappers;

namespace Garlario.IoTClient.Common.Util.Factories
{
    public interface ISemaphoreSlimWrapperFactory
    {
        ISemaphoreSlimWrapper CreateSemeSemaphoreSlimWrapper();
    }
}
