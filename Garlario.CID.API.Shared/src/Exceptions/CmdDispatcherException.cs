/*
 * Type-only subclass of ErrorCodeBaseException; its message follows the base class's standard
 * error-code format for all five details.
 */
namespace Garlario.CID.API.Shared.Exceptions
{
    public class CmdDispatcherException : ErrorCodeBaseException
    {
        public CmdDispatcherException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId,
            string command)
            : base(instrumentId, errorCode, moduleId, functionId, command)
        {
        }
    }
}
