/*
 * A separate ErrorCodeBaseException subtype without state; its constructor only hands its five
 * arguments on.
 */
namespace Garlario.CID.API.Shared.Exceptions
{
  public class ISRUsedException : ErrorCodeBaseException
  {
    public ISRUsedException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId, string command) : base(instrumentId, errorCode, moduleId, functionId, command)
    {
    }
  }
}
