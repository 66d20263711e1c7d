/*
 * Forwards all five arguments unchanged; a separate type from Pmp.InvalidFunctionIdException
 * despite the similar name.
 */
namespace Garlario.CID.API.Shared.Exceptions
{
  public class InvalidFunctionIDException : ErrorCodeBaseException
  {
    public InvalidFunctionIDException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId, string command) : base(instrumentId, errorCode, moduleId, functionId, command)
    {
    }
  }
}
