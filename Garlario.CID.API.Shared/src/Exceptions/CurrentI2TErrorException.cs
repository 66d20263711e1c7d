/*
 * Adds no members to ErrorCodeBaseException; the message and the error details come entirely from
 * the base constructor.
 */
namespace Garlario.CID.API.Shared.Exceptions
{
    public class CurrentI2TErrorException : ErrorCodeBaseException
    {
        public CurrentI2TErrorException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId,
            string command)
            : base(instrumentId, errorCode, moduleId, functionId, command)
        {
        }
    }
}
