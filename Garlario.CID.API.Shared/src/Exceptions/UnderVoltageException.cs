/*
 * Passes all five constructor values straight to ErrorCodeBaseException; only this distinct type
 * sets it apart.
 */
namespace Garlario.CID.API.Shared.Exceptions
{
  public class UnderVoltageException : ErrorCodeBaseException
  {
    public UnderVoltageException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId, string command) : base(instrumentId, errorCode, moduleId, functionId, command)
    {
    }
  }
}
