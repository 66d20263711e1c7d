namespace Garlario.CID.Base.Communication.Port.Ethernet
{
    using System.Net;
    using System.Net.Sockets;

    /// <summary>
    ///     A wrapper interface for <see cref="UdpClient" /> class.
    /// </summary>
    public interface IUdpClient
    {
        /// <summary>
        /// This method receives data from an endpoint.
        /// </summary>
        /// <param name="remoteEP">
        /// The remote end point from which data were sent.
        /// </param>
        /// <returns>
        /// A <see cref="byte" /> array which containts received message.
        /// </returns>
        byte[] Receive(IPEndPoint remoteEP);
    }
}
