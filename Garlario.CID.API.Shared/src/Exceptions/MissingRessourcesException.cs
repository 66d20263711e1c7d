/*
 * Adds no members to ErrorCodeBaseException; it forwards every argument so the base class can
 * format the standard message.
 */
namespace Garlario.CID.API.Shared.Exceptions
{
    public class MissingRessourcesException : ErrorCodeBaseException
    {
        public MissingRessourcesException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId,
            string command)
            : base(instrumentId, errorCode, moduleId, functionId, command)
        {
        }
    }
}
