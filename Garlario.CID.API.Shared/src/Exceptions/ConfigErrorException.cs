/*
 * Type-only subclass of ErrorCodeBaseException; the base class stores the device error details and
 * builds the message.
 */
namespace Garlario.CID.API.Shared.Exceptions
{
    public class ConfigErrorException : ErrorCodeBaseException
    {
        public ConfigErrorException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId, string command) : base(instrumentId, errorCode, moduleId, functionId, command)
        {
        }
    }
}
