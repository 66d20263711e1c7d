using Garlario.CID.Base.Communication.Shared;

namespace Garlario.CID.Base.Communication.IcpProtocol
{
    /// <summary>
    /// Told by a port scanner when a device appears or goes away.
    /// </summary>
    public interface IPortListener
    {
        void OnNewConnection(IPort port, ConnectionId connectionId);

        /// <summary>
        /// The port may be null when the scanner held no instance for the id.
        /// </summary>
        void OnConnectionLost(IPort port, ConnectionId connectionId);
    }
}
