/*
 * Adds nothing beyond its type; all five constructor arguments go unchanged to
 * ErrorCodeBaseException.
 */
namespace Garlario.CID.API.Shared.Exceptions
{
  public class StepperInitException : ErrorCodeBaseException
  {
    public StepperInitException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId, string command) : base(instrumentId, errorCode, moduleId, functionId, command)
    {
    }
  }
}
