/*
 * Type-only subclass of ErrorCodeBaseException that forwards every argument to the
 * message-building base constructor.
 */
namespace Garlario.CID.API.Shared.Exceptions
{
    public class CanSndException : ErrorCodeBaseException
    {
        public CanSndException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId, string command)
            : base(instrumentId, errorCode, moduleId, functionId, command)
        {
        }
    }
}
