/*
 * A separate ErrorCodeBaseException subtype without any state; its constructor only hands its five
 * arguments to the base.
 */
namespace Garlario.CID.API.Shared.Exceptions
{
  public class PortCommandNotYetSupportedException : ErrorCodeBaseException
  {
    public PortCommandNotYetSupportedException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId, string command) : base(instrumentId, errorCode, moduleId, functionId, command)
    {
    }
  }
}
