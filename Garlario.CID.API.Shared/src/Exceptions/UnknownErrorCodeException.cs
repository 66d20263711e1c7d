/*
 * Unlike its siblings it uses the six-argument base constructor, supplying a message that names
 * every value received.
 */
namespace Garlario.CID.API.Shared.Exceptions
{
  public class UnknownErrorCodeException : ErrorCodeBaseException
  {
    public UnknownErrorCodeException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId, string command)
      : base(instrumentId, errorCode, moduleId, functionId, command,
        $"Unknown ErrorCode [{errorCode}] was received from [{instrumentId}] module [{moduleId}] function [{functionId}] for command [{command}]")
    {
    }
  }
}
