/*
 * Forwards instrument, error code, module, function and command unchanged; catching this exact
 * type identifies the error.
 */
namespace Garlario.CID.API.Shared.Exceptions.Pmp
{
  public class CanBusWarningLimitErrorException : ErrorCodeBaseException
  {
    public CanBusWarningLimitErrorException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId, string command) : base(instrumentId, errorCode, moduleId, functionId, command)
    {
    }
  }
}
