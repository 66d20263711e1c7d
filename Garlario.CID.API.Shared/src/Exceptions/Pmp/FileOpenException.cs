/*
 * A separate ErrorCodeBaseException subtype without state; its constructor only hands its five
 * arguments on.
 */
namespace Garlario.CID.API.Shared.Exceptions.Pmp
{
  public class FileOpenException : ErrorCodeBaseException
  {
    public FileOpenException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId, string command) : base(instrumentId, errorCode, moduleId, functionId, command)
    {
    }
  }
}
