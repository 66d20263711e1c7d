/*
 * Callback signature through which an observer receives one subject.
 */
namespace Garlario.MAP.Contracts.Services.Logging.ObserverHandler
{
    public delegate void NotifyObserver<in TSubject>(TSubject subject);
}
