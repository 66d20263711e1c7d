/*
 * Type-only subclass of ErrorCodeBaseException; callers catch it by type, and the instrument,
 * module, function, code and command come from the base class.
 */
namespace Garlario.CID.API.Shared.Exceptions
{
    public class EncoderSignalErrorException : ErrorCodeBaseException
    {
        public EncoderSignalErrorException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId,
            string command)
            : base(instrumentId, errorCode, moduleId, functionId, command)
        {
        }
    }
}
