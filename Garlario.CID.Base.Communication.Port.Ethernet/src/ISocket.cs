namespace Garlario.CID.Base.Communication.Port.Ethernet
{
    using System;
    using System.Net;
    using System.Net.Sockets;

    /// <summary>
    ///     A wrapper interface for <see cref="Socket" /> class.
    /// </summary>
    public interface ISocket : IDisposable
    {
        /// <summary>
        /// Gets a value indicating whether the object is connected.
        /// </summary>
        bool Connected { get; }

        /// <summary>
        /// Connects the object.
        /// </summary>
        /// <param name="remoteEndPoint">
        /// A remote end point <see cref="EndPoint"/>
        /// </param>
        /// <exception cref="SocketException">
        /// An error is encountered when resolving hostname.
        /// -or- The socket is closed.
        /// </exception>
        /// 
        void Connect(EndPoint remoteEndPoint);

        /// <summary>
        /// Closes the socket.
        /// </summary>
        void Close();

        /// <summary>
        /// Disables <see cref="ISocket.Send(byte[])"/> and <see cref="ISocket.Receive(byte[])"/>.
        /// </summary>
        /// <param name="how">
        /// A <see cref="SocketShutdown" /> value indicating whether the socket is shutted down.
        /// </param>
        /// <exception cref="SocketException">
        /// An error is encountered when resolving hostname.
        /// -or-
        /// The socket is closed.
        ///  .
        /// </exception>
        void Shutdown(SocketShutdown how);

        /// <summary>
        /// Receives data from socket.
        /// </summary>
        /// <param name="buffer">
        /// A byte array where the received data are written.
        /// </param>
        /// <returns>
        /// An int value indicates the size of received data.
        /// </returns>
        /// <exception cref="SocketException">
        /// An error is encountered when resolving hostname.
        /// -or- The socket is closed.
        /// </exception>
        int Receive(byte[] buffer);

        /// <summary>
        /// Writes data to a socket.
        /// </summary>
        /// <param name="buffer">
        /// A buffer data to be written to socket.
        /// </param>
        /// <exception cref="SocketException">
        /// An error is encountered when resolving hostname.
        /// -or- The socket is closed.
        /// </exception>
        void Send(byte[] buffer);

        /// <summary>
        ///     Determines the status of the socket.
        /// </summary>
        /// <param name="microSeconds">
        ///     Time to wait.
        /// </param>
        /// <param name="mode">
        /// The mode to select.
        /// </param>
        /// <returns>
        /// A boolean value indicating whether the socket is writable.
        /// </returns>
        /// <exception cref="SocketException">
        /// The system cannot open more file descriptors.<br/>
        /// An unmanaged error occurred.<br/>
        /// The process file descriptor limit has been exceeded.<br/>
        /// Device file is inaccesible or does not exist.<br/>
        /// </exception>
        /// 
        bool Poll(int microSeconds, SelectMode mode);

        /// <summary>
        /// Gets an available data read from socket.
        /// </summary>
        int Available { get; }

        /// <summary>
        /// Gets the remote endpoint.
        /// </summary>
        EndPoint RemoteEndPoint { get; }
    }
}
