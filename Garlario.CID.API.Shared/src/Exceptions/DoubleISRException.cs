/*
 * Subclass of ErrorCodeBaseException with no extra state; all of its details come from the
 * standard base constructor.
 */
namespace Garlario.CID.API.Shared.Exceptions
{
    public class DoubleISRException : ErrorCodeBaseException
    {
        public DoubleISRException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId,
            string command)
            : base(instrumentId, errorCode, moduleId, functionId, command)
        {
        }
    }
}
