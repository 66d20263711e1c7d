/*
 * Type-only subclass of ErrorCodeBaseException; its message comes from the standard error-code
 * format built in the base class.
 */
namespace Garlario.CID.API.Shared.Exceptions
{
    public class BufferOverflowException : ErrorCodeBaseException
    {
        public BufferOverflowException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId,
            string command)
            : base(instrumentId, errorCode, moduleId, functionId, command)
        {
        }
    }
}
