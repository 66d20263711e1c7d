/*
 * Type-only subclass of ErrorCodeBaseException; the base class formats the message from the error
 * code, module, function and command.
 */
namespace Garlario.CID.API.Shared.Exceptions
{
    public class EncoderErrorException : ErrorCodeBaseException
    {
        public EncoderErrorException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId,
            string command)
            : base(instrumentId, errorCode, moduleId, functionId, command)
        {
        }
    }
}
