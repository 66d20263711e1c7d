/*
 * Subclass of ErrorCodeBaseException with no added members; it exists only so callers can catch
 * this case by type.
 */
namespace Garlario.CID.API.Shared.Exceptions
{
    public class CanDrvException : ErrorCodeBaseException
    {
        public CanDrvException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId, string command) : base(instrumentId, errorCode, moduleId, functionId, command)
        {
        }
    }
}
