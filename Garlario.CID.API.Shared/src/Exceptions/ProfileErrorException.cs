/*
 * Type-only subclass of ErrorCodeBaseException; the base constructor stores the device error
 * details and formats the message from them.
 */
namespace Garlario.CID.API.Shared.Exceptions
{
    public class ProfileErrorException : ErrorCodeBaseException
    {
        public ProfileErrorException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId,
            string command)
            : base(instrumentId, errorCode, moduleId, functionId, command)
        {
        }
    }
}
