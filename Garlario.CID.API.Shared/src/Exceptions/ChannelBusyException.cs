/*
 * Subclass of ErrorCodeBaseException with no added members; catch it by type to handle this device
 * error separately.
 */
namespace Garlario.CID.API.Shared.Exceptions
{
    public class ChannelBusyException : ErrorCodeBaseException
    {
        public ChannelBusyException(InstrumentId instrumentId, byte errorCode, int moduleId, byte functionId,
            string command)
            : base(instrumentId, errorCode, moduleId, functionId, command)
        {
        }
    }
}
