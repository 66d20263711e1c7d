/*
 * Adds nothing beyond its type: all five constructor arguments go unchanged to the
 * ErrorCodeBaseException constructor.
 */
namespace Garlario.CID.API.Shared.Exceptions
{
  public class PortMethodNotSupportedException : ErrorCodeBaseException
  {
    public PortMethodNotSupportedException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId, string command) : base(instrumentId, errorCode, moduleId, functionId, command)
    {
    }
  }
}
