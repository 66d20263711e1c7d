/*
 * Shares its simple name with System.StackOverflowException, so code importing both namespaces
 * must qualify it.
 */
namespace Garlario.CID.API.Shared.Exceptions
{
  public class StackOverflowException : ErrorCodeBaseException
  {
    public StackOverflowException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId, string command) : base(instrumentId, errorCode, moduleId, functionId, command)
    {
    }
  }
}
