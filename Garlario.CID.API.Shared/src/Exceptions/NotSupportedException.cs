/*
 * Shares its name with System.NotSupportedException, so a file that imports both namespaces must
 * qualify it; otherwise it only extends ErrorCodeBaseException.
 */
namespace Garlario.CID.API.Shared.Exceptions
{
    public class NotSupportedException : ErrorCodeBaseException
    {
        public NotSupportedException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId,
            string command)
            : base(instrumentId, errorCode, moduleId, functionId, command)
        {
        }
    }
}
