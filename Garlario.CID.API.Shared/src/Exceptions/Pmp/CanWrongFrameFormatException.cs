/*
 * Adds no members of its own and forwards every argument unchanged to ErrorCodeBaseException,
 * keeping their order.
 */
namespace Garlario.CID.API.Shared.Exceptions.Pmp
{
  public class CanWrongFrameFormatException : ErrorCodeBaseException
  {
    public CanWrongFrameFormatException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId, string command) : base(instrumentId, errorCode, moduleId, functionId, command)
    {
    }
  }
}
