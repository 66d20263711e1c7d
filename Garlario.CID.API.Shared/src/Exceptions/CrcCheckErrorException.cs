/*
 * Type-only subclass of ErrorCodeBaseException; every detail it carries and its message come from
 * the base constructor.
 */
namespace Garlario.CID.API.Shared.Exceptions
{
    public class CrcCheckErrorException : ErrorCodeBaseException
    {
        public CrcCheckErrorException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId, string command) : base(instrumentId, errorCode, moduleId, functionId, command)
    {
    }
}
}
