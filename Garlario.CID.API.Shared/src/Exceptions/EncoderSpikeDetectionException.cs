/*
 * Adds nothing to ErrorCodeBaseException and forwards all five arguments to the base constructor,
 * which builds the standard error-code message.
 */
namespace Garlario.CID.API.Shared.Exceptions
{
    public class EncoderSpikeDetectionException : ErrorCodeBaseException
    {
        public EncoderSpikeDetectionException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId,
            string command)
            : base(instrumentId, errorCode, moduleId, functionId, command)
        {
        }
    }
}
