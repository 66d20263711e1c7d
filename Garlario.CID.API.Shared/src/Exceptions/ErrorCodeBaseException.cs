/*
 * Abstract base for exceptions raised from a device error code. It keeps the instrument, module,
 * function, error code and command as read-only properties. One constructor builds a standard
 * message from these details, and the other takes the caller's own text.
 */
using System;

namespace Garlario.CID.API.Shared.Exceptions
{
    public abstract class ErrorCodeBaseException : Exception
    {
        protected ErrorCodeBaseException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId,
            string command)
            : base(string.Format("ErrorCode [{0}] was received from [{1}] module [{2}] function [{3}] for command [{4}]", errorCode,
                instrumentId, moduleId, functionId, command))
        {
            InstrumentId = instrumentId;
            ErrorCode = errorCode;
            ModuleId = moduleId;
            FunctionId = functionId;
            Command = command;
        }

        protected ErrorCodeBaseException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId,
            string command, string message) : base(message)
        {
            InstrumentId = instrumentId;
            ErrorCode = errorCode;
            ModuleId = moduleId;
            FunctionId = functionId;
            Command = command;
        }

        public InstrumentId InstrumentId { get; }
        public byte FunctionId { get; }
        public int ModuleId { get; }
        public byte ErrorCode { get; }
        public string Command { get; }
    }
}
