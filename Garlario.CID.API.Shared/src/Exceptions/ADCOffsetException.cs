/*
 * Adds no members to ErrorCodeBaseException; only the exception's type tells a catch block which
 * device error arrived.
 */
namespace Garlario.CID.API.Shared.Exceptions
{
    public class ADCOffsetException : ErrorCodeBaseException
    {
        public ADCOffsetException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId, string command) : base(instrumentId, errorCode, moduleId, functionId, command)
        {
        }
    }
}
