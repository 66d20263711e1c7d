/*
 * Carries no data of its own; it inherits the error code, module, function and command from
 * ErrorCodeBaseException.
 */
namespace Garlario.CID.API.Shared.Exceptions
{
    public class AutoCalFailedException : ErrorCodeBaseException
    {
        public AutoCalFailedException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId, string command) : base(instrumentId, errorCode, moduleId, functionId, command)
        {
        }
    }
}
