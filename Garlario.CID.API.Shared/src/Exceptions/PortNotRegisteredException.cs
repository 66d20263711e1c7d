/*
 * A separate ErrorCodeBaseException subtype without any state; its constructor only hands its five
 * arguments on.
 */
namespace Garlario.CID.API.Shared.Exceptions
{
  public class PortNotRegisteredException : ErrorCodeBaseException
  {
    public PortNotRegisteredException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId, string command) : base(instrumentId, errorCode, moduleId, functionId, command)
    {
    }
  }
}
