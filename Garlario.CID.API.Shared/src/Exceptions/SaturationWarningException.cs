/*
 * Subclass of ErrorCodeBaseException with no extra state; it is caught by type, and its message
 * comes from the base class.
 */
namespace Garlario.CID.API.Shared.Exceptions
{
    public class SaturationWarningException : ErrorCodeBaseException
    {
        public SaturationWarningException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId,
            string command)
            : base(instrumentId, errorCode, moduleId, functionId, command)
        {
        }
    }
}
