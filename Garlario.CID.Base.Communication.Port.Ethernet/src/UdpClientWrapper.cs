namespace Garlario.CID.Base.Communication.Port.Ethernet
{
    using System.Net;
    using System.Net.Sockets;

    /// <summary>
    ///     The wrapper class for <see cref="UdpClient" />.
    /// </summary>
    public class UdpClientWrapper : IUdpClient
    {
        /// <summary>
        ///     The udp client.
        /// </summary>
        private readonly UdpClient _udpClient;

        /// <summary>
        ///     Initializes a new instance of the <see cref="UdpClientWrapper" /> class.
        /// </summary>
        /// <param name="udpClient">The udp client.</param>
        public UdpClientWrapper(UdpClient udpClient)
        {
            this._udpClient = udpClient;
        }

        /// <summary>
        ///     This method receives data from an endpoint.
        /// </summary>
        /// <param name="remoteEP">
        ///     The remote end point from which data were sent.
        /// </param>
        /// <returns>
        ///     A <see cref="byte" /> array which containts received message.
        /// </returns>
        public virtual byte[] Receive(IPEndPoint remoteEP)
        {
            // The sender address that UdpClient writes back through ref is copied into
            // remoteEP for the caller. The call blocks until a datagram arrives.
            IPEndPoint source = remoteEP;
            byte[] data = this._udpClient.Receive(ref source);
            if (remoteEP != null && source != null)
            {
                remoteEP.Address = source.Address;
                remoteEP.Port = source.Port;
            }

            return data;
        }
    }
}
