/*
 * Forwards five arguments unchanged; shares its simple name with the InternalErrorException one
 * namespace up.
 */
namespace Garlario.CID.API.Shared.Exceptions.Pmp
{
  public class InternalErrorException : ErrorCodeBaseException
  {
    public InternalErrorException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId, string command) : base(instrumentId, errorCode, moduleId, functionId, command)
    {
    }
  }
}
