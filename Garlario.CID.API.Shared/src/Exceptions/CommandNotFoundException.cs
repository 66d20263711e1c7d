/*
 * Subclass of ErrorCodeBaseException with no extra state; the instrument, module, function, code
 * and command come from the base class.
 */
namespace Garlario.CID.API.Shared.Exceptions
{
    public class CommandNotFoundException : ErrorCodeBaseException
    {
        public CommandNotFoundException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId,
            string command)
            : base(instrumentId, errorCode, moduleId, functionId, command)
        {
        }
    }
}
