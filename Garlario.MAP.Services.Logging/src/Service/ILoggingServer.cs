/*
 * Contract for a logging server that can be started and stopped.
 */
namespace Garlario.MAP.Services.Logging.Service
{
	public interface ILoggingServer 
	{
		void Start();
        void Stop();
	}
}
