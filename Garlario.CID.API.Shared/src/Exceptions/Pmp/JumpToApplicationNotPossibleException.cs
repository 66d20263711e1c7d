/*
 * Adds nothing beyond its type: all five constructor arguments go unchanged to the
 * ErrorCodeBaseException constructor, in order.
 */
namespace Garlario.CID.API.Shared.Exceptions.Pmp
{
  public class JumpToApplicationNotPossibleException : ErrorCodeBaseException
  {
    public JumpToApplicationNotPossibleException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId, string command) : base(instrumentId, errorCode, moduleId, functionId, command)
    {
    }
  }
}
