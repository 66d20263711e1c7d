/*
 * A separate ErrorCodeBaseException subtype without any state; its constructor only hands its five
 * arguments to the base.
 */
namespace Garlario.CID.API.Shared.Exceptions.Pmp
{
  public class CanMultiFrameMessageErrorException : ErrorCodeBaseException
  {
    public CanMultiFrameMessageErrorException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId, string command) : base(instrumentId, errorCode, moduleId, functionId, command)
    {
    }
  }
}
