/*
 * Adds no members of its own and forwards every argument unchanged to ErrorCodeBaseException,
 * keeping order.
 */
namespace Garlario.CID.API.Shared.Exceptions
{
  public class InactiveFunctionIDException : ErrorCodeBaseException
  {
    public InactiveFunctionIDException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId, string command) : base(instrumentId, errorCode, moduleId, functionId, command)
    {
    }
  }
}
