/*
 * Type-only subclass of ErrorCodeBaseException; the instrument, module, function, error code and
 * command are stored by the base class.
 */
namespace Garlario.CID.API.Shared.Exceptions
{
    public class CsTooFewValuesException : ErrorCodeBaseException
    {
        public CsTooFewValuesException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId,
            string command)
            : base(instrumentId, errorCode, moduleId, functionId, command)
        {
        }
    }
}
