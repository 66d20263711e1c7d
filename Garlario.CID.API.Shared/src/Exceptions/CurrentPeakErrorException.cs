/*
 * Subclass of ErrorCodeBaseException with no added members; callers catch it by type, and the base
 * class supplies the formatted message.
 */
namespace Garlario.CID.API.Shared.Exceptions
{
    public class CurrentPeakErrorException : ErrorCodeBaseException
    {
        public CurrentPeakErrorException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId,
            string command)
            : base(instrumentId, errorCode, moduleId, functionId, command)
        {
        }
    }
}
