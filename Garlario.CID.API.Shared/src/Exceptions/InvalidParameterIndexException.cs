/*
 * Subclass of ErrorCodeBaseException with no added members; its message uses the base class's
 * standard error-code format.
 */
namespace Garlario.CID.API.Shared.Exceptions
{
    public class InvalidParameterIndexException : ErrorCodeBaseException
    {
        public InvalidParameterIndexException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId,
            string command)
            : base(instrumentId, errorCode, moduleId, functionId, command)
        {
        }
    }
}
