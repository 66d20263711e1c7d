namespace Garlario.CID.Base.Communication.Port.Ethernet
{
    using System;
    using System.IO;
    using System.Net;
    using System.Net.Security;
    using System.Net.Sockets;
    using System.Reflection;
    using System.Security.Authentication;
    using System.Security.Cryptography.X509Certificates;

    using Garlario.MAP.Contracts.Services.Logging;

    /// <summary>
    ///     Socket extension to encrypt and decrypt received and sent data with <see cref="SslStream" /> class.
    /// </summary>
    public class SocketWrapper : ISocket
    {
        /// <summary>
        ///     The socket.
        /// </summary>
        private Socket _socket;

        /// <summary>
        ///     The logging channel.
        /// </summary>
        private readonly ILoggingChannel _loggingChannel;

        /// <summary>
        ///     The certificate.
        /// </summary>
        private X509Certificate2 _certificate;

        /// <summary>
        ///     The SSL stream.
        /// </summary>
        private SslStream _sslStream;

        /// <summary>
        ///     Initializes a new instance of the <see cref="SocketWrapper" /> class.
        /// </summary>
        /// <param name="socket">
        ///     The socket.
        /// </param>
        public SocketWrapper(Socket socket, ILoggingChannel loggingChannel)
        {
            this._socket = socket;
            this._loggingChannel = loggingChannel;
        }

        /// <summary>
        ///     Gets a value indicating whether connected.
        /// </summary>
        public virtual bool Connected => this._socket.Connected;

        /// <summary>
        /// Closes the connection.
        /// </summary>
        public virtual void Close()
        {
            this._sslStream?.Dispose();
            this._socket.Close();
        }

        /// <summary>
        /// Connect to remote endpoint.
        /// </summary>
        /// <param name="remoteEndPoint">
        /// The remote endpoint.
        /// </param>
        public virtual void Connect(EndPoint remoteEndPoint)
        {
            //// Create certificate.
            if (this._certificate == null)
            {
                // The certificate is loaded once and kept for later Connect calls; it is disposed
                // only in Dispose, so reconnecting reuses the same instance.
                // The file is looked up next to the executing assembly, not the working directory,
                // so it must be deployed beside the binary.
                string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                this._certificate = X509CertificateLoader.LoadCertificateFromFile(Path.Combine(path, "MapBaseCertificate.cer"));
            }

            // A socket connects only once, so a reconnect closes the one used before and connects a
            // new socket of the same kind.
            if (this._sslStream != null)
            {
                this.Close();
                this._socket = new Socket(this._socket.AddressFamily, this._socket.SocketType, this._socket.ProtocolType);
            }

            // The plain TCP connection must be open before the NetworkStream is created, because
            // NetworkStream requires a connected socket.
            this._socket.Connect(remoteEndPoint);

            //// setup ssl stream
            var networkStream = new NetworkStream(this._socket, false);
            // leaveInnerStreamOpen is false, so disposing the SslStream also disposes the
            // NetworkStream, but that stream was created without socket ownership, so Close still
            // closes the socket itself.
            this._sslStream = new SslStream(
                networkStream,
                false,
                this.ValidateServerCertificate,
                null);

            // The target host name passed here is matched against the server certificate, so a
            // server certificate issued for another name fails with a name-mismatch policy error.
            // The last argument turns on the revocation check, which needs the revocation source
            // to be reachable.
            this._sslStream.AuthenticateAsClient(
                "TeControl",
                new X509CertificateCollection(new X509Certificate[] { this._certificate }),
                SslProtocols.Tls11 | SslProtocols.Tls12,
                true);
        }

        /// <summary>
        /// Receives data from a bound <see cref="Socket"/>.
        /// </summary>
        /// <param name="buffer">
        /// An array of type Byte that is the storage location for the received data.
        /// </param>
        /// <returns>
        /// The number of bytes received.
        /// </returns>
        /// 
        public virtual int Receive(byte[] buffer)
        {
            // This reads decrypted bytes and may return fewer than buffer.Length; zero means the
            // peer closed the TLS stream. Calling it before Connect throws because _sslStream is
            // still null.
            return this._sslStream.Read(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Sends data to a connected <see cref="Socket"/>.
        /// </summary>
        /// <param name="buffer">
        /// An array of type <see cref="Byte"/> that contains the data to be sent.
        /// </param>
        public virtual void Send(byte[] buffer)
        {
            // The whole buffer is encrypted and written in one call; Connect must have succeeded
            // first.
            this._sslStream.Write(buffer);
        }

        /// <summary>
        /// Determines the status of the socket.
        /// </summary>
        /// <param name="microSeconds">
        /// The microSeconds.
        /// </param>
        /// <param name="mode">
        /// The mode.
        /// </param>
        /// <returns>
        ///  true if the Socket is still in an error state when SelectMode.SelectError is passed; <see cref="Socket.Connected"/> is passed and the Socket is not connected; or true if data can be received.
        /// </returns>
        public virtual bool Poll(int microSeconds, SelectMode mode)
        {
            // Poll and Available work on the raw socket, so they see encrypted bytes. Data already
            // decrypted and buffered inside SslStream is not reported, and encrypted byte counts
            // do not match plaintext sizes.
            return this._socket.Poll(microSeconds, mode);
        }

        /// <summary>
        ///     Gets the amount of data that has been received from the network.
        /// </summary>
        public virtual int Available => this._socket.Available;

        /// <summary>
        ///     Gets the endpoint of the socket.
        /// </summary>
        public EndPoint RemoteEndPoint => this._socket.RemoteEndPoint;

        /// <summary>
        /// Disables <see cref="SocketWrapper.Send(byte[])"/> and <see cref="SocketWrapper.Receive(byte[])"/> on a connected <see cref="SocketWrapper"/>.
        /// </summary>
        /// <param name="how">
        ///     <see cref="SocketShutdown"/>
        /// </param>
        public virtual void Shutdown(SocketShutdown how)
        {
            // Shutdown acts on the raw socket under the TLS layer, so no TLS close notification is
            // sent.
            this._socket.Shutdown(how);
        }

        /// <summary>
        ///     Creates a function Method's name: \"Validate Server Certificate\"
        /// </summary>
        /// <param name="sender">The work sender</param>
        /// <param name="certificate">The certificate parameter</param>
        /// <param name="chain">The chain parameter</param>
        /// <param name="sslPolicyErrors">The sslPolicyErrors parameter</param>
        /// <returns>If success true, overwise false</returns>
        private bool ValidateServerCertificate(
            object sender, 
            X509Certificate certificate, 
            X509Chain chain, 
            SslPolicyErrors sslPolicyErrors)
        {
            // Any policy error, such as a name mismatch, an untrusted chain or a missing
            // certificate, rejects the handshake; no exceptions are allowed.
            if (sslPolicyErrors == SslPolicyErrors.None)
            {
                return true;
            }

            // The error is logged before returning false, so the AuthenticationException thrown by
            // AuthenticateAsClient can be traced to the endpoint and the flags.
            this._loggingChannel.Log(
                string.Format("Certificate error {0}", this.RemoteEndPoint).ToString,
                builder =>
                    {
                        builder.Add("SSLPolicyErrors", sslPolicyErrors);
                    },
                Severity.Error);

            return false;
        }

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="SocketWrapper"/>
        /// </summary>
        public void Dispose()
        {
            // Dispose does not close the socket itself; call Close to release it.
            this._certificate?.Dispose();

            this._sslStream?.Dispose();
        }
    }
}
