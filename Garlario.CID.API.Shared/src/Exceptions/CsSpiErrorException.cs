/*
 * Subclass of ErrorCodeBaseException with no extra state, distinguished from the other device
 * errors only by its type.
 */
namespace Garlario.CID.API.Shared.Exceptions
{
    public class CsSpiErrorException : ErrorCodeBaseException
    {
        public CsSpiErrorException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId,
            string command)
            : base(instrumentId, errorCode, moduleId, functionId, command)
        {
        }
    }
}
