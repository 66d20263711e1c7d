/*
 * Observer contract that receives activity notification data through a single Notify call.
 */
namespace Garlario.MAP.Contracts.Services.Logging.ObserverHandler
{
    public interface IActivityObserver
    {
        void Notify(ActivityNotificationData data);
    }
}
