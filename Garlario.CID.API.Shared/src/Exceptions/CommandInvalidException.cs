/*
 * Adds nothing to ErrorCodeBaseException and forwards every argument to the base constructor that
 * formats the message.
 */
namespace Garlario.CID.API.Shared.Exceptions
{
    public class CommandInvalidException : ErrorCodeBaseException
    {
        public CommandInvalidException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId,
            string command)
            : base(instrumentId, errorCode, moduleId, functionId, command)
        {
        }
    }
}
