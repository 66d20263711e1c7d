/*
 * Type-only subclass of ErrorCodeBaseException; the instrument, module, function, code and command
 * are all stored by the base class.
 */
namespace Garlario.CID.API.Shared.Exceptions
{
    public class InvalidPortIndexException : ErrorCodeBaseException
    {
        public InvalidPortIndexException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId,
            string command)
            : base(instrumentId, errorCode, moduleId, functionId, command)
        {
        }
    }
}
