/*
 * Adds no members to ErrorCodeBaseException; only the exception's type separates this encoder
 * error from the other device errors.
 */
namespace Garlario.CID.API.Shared.Exceptions
{
    public class EncoderQualityException : ErrorCodeBaseException
    {
        public EncoderQualityException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId,
            string command)
            : base(instrumentId, errorCode, moduleId, functionId, command)
        {
        }
    }
}
