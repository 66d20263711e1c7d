/*
 * Adds no members to ErrorCodeBaseException; callers tell this error apart from the others only by
 * its type.
 */
namespace Garlario.CID.API.Shared.Exceptions
{
    public class ConfigMissingException : ErrorCodeBaseException
    {
        public ConfigMissingException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId, string command) : base(instrumentId, errorCode, moduleId, functionId, command)
        {
        }
    }
}
