/*
 * Subclass of ErrorCodeBaseException with no added members; its message uses the base class's
 * standard error-code text.
 */
namespace Garlario.CID.API.Shared.Exceptions
{
    public class ContourErrException : ErrorCodeBaseException
    {
        public ContourErrException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId,
            string command)
            : base(instrumentId, errorCode, moduleId, functionId, command)
        {
        }
    }
}
