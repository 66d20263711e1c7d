/*
 * Forwards five arguments unchanged; differs only in letter case from the outer
 * InvalidFunctionIDException type.
 */
namespace Garlario.CID.API.Shared.Exceptions.Pmp
{
  public class InvalidFunctionIdException : ErrorCodeBaseException
  {
    public InvalidFunctionIdException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId, string command) : base(instrumentId, errorCode, moduleId, functionId, command)
    {
    }
  }
}
