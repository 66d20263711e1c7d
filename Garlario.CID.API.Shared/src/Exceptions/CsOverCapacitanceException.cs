/*
 * Adds nothing to ErrorCodeBaseException; it forwards all five arguments so the base class can
 * build the standard message.
 */
namespace Garlario.CID.API.Shared.Exceptions
{
    public class CsOverCapacitanceException : ErrorCodeBaseException
    {
        public CsOverCapacitanceException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId,
            string command)
            : base(instrumentId, errorCode, moduleId, functionId, command)
        {
        }
    }
}
