/*
 * Shares its simple name with System.InvalidOperationException, so code importing both namespaces
 * must qualify it.
 */
namespace Garlario.CID.API.Shared.Exceptions.Pmp
{
  public class InvalidOperationException : ErrorCodeBaseException
  {
    public InvalidOperationException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId, string command) : base(instrumentId, errorCode, moduleId, functionId, command)
    {
    }
  }
}
