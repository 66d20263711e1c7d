/*
 * Forwards instrument, error code, module, function and command unchanged; catching this type
 * identifies the error.
 */
namespace Garlario.CID.API.Shared.Exceptions
{
  public class FSMNotReadyException : ErrorCodeBaseException
  {
    public FSMNotReadyException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId, string command) : base(instrumentId, errorCode, moduleId, functionId, command)
    {
    }
  }
}
