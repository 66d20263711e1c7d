/*
 * Subclass of ErrorCodeBaseException with no extra state; all details come from the base
 * constructor, which also builds the message.
 */
namespace Garlario.CID.API.Shared.Exceptions
{
    public class EncoderReverseException : ErrorCodeBaseException
    {
        public EncoderReverseException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId,
            string command)
            : base(instrumentId, errorCode, moduleId, functionId, command)
        {
        }
    }
}
