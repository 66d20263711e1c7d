/*
 * Passes all five constructor values straight to ErrorCodeBaseException; only this distinct type
 * sets the error apart.
 */
namespace Garlario.CID.API.Shared.Exceptions.Pmp
{
  public class CanBusTransmitTimeoutException : ErrorCodeBaseException
  {
    public CanBusTransmitTimeoutException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId, string command) : base(instrumentId, errorCode, moduleId, functionId, command)
    {
    }
  }
}
