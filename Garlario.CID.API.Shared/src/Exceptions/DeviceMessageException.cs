/*
 * Adds nothing to ErrorCodeBaseException; it exists so this device error can be caught by its own
 * type.
 */
namespace Garlario.CID.API.Shared.Exceptions
{
    public class DeviceMessageException : ErrorCodeBaseException
    {
        public DeviceMessageException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId, string command) : base(instrumentId, errorCode, moduleId, functionId, command)
    {
    }
}
}
