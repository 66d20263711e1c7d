/*
 * Adds nothing to ErrorCodeBaseException; the base constructor formats the message from the five
 * error details.
 */
namespace Garlario.CID.API.Shared.Exceptions
{
    public class CanMsgException : ErrorCodeBaseException
    {
        public CanMsgException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId, string command)
            : base(instrumentId, errorCode, moduleId, functionId, command)
        {
        }
    }
}
