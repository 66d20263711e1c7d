/*
 * A separate ErrorCodeBaseException subtype without any state; its constructor only hands its five
 * arguments on.
 */
namespace Garlario.CID.API.Shared.Exceptions.Pmp
{
  public class DataNotAvailableException : ErrorCodeBaseException
  {
    public DataNotAvailableException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId, string command) : base(instrumentId, errorCode, moduleId, functionId, command)
    {
    }
  }
}
