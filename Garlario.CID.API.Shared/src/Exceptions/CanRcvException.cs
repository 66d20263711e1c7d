/*
 * Subclass of ErrorCodeBaseException with no extra state; all details come from the standard base
 * constructor.
 */
namespace Garlario.CID.API.Shared.Exceptions
{
    public class CanRcvException : ErrorCodeBaseException
    {
        public CanRcvException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId, string command)
            : base(instrumentId, errorCode, moduleId, functionId, command)
        {
        }
    }
}
