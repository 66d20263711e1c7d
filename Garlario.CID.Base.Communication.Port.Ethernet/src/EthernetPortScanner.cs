/*
 * Finds Ethernet devices and hands each one to the registered port listener as an EthernetPort.
 * Start stores the listener, starts a background scan thread and starts a 30-second timer that
 * checks known devices. The scan thread either reads UDP discovery broadcasts and registers each
 * announced endpoint on a task, or retries the configured endpoint every 10 seconds until
 * registration succeeds. Registration connects over TCP and queries the product name and serial
 * number to build a ConnectionId, then records the id and a new port in two collections, each
 * guarded by its own lock. The offline timer removes devices that report offline or refuse a TCP
 * connect, and notifies the listener.
 */
namespace Garlario.CID.Base.Communication.Port.Ethernet
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Timers;

    using Garlario.CID.Base.Communication.IcpProtocol;
    using Garlario.CID.Base.Communication.Port.Ethernet.Configuration;
    using Garlario.CID.Base.Communication.Shared;
    using Garlario.CID.Base.Communication.Shared.Win32;
    using Garlario.MAP.Contracts.Services.Logging;

    using Timer = System.Timers.Timer;

    /// <summary>
    /// The EthernetPortScanner searches for GarlarioDevices in the Ethernet.
    /// Send messages for initialisation.
    /// </summary>
    public class EthernetPortScanner : IPortScanner
    {
        /// <summary>
        /// Configuration given at construction; supplies the auto discovery flag and port, and in
        /// fixed mode the endpoint the timer keeps trying.
        /// </summary>
        private readonly EthernetConfiguration _configuration;

        /// <summary>
        /// Lock object taken by Start and Stop when they assign _portListener.
        /// </summary>
        private readonly object _listenerSynchObject;
        /// <summary>
        /// Ports created for registered devices; every read or change locks on the list itself.
        /// </summary>
        private readonly List<EthernetPort> _instanceList;
        /// <summary>
        /// Maps each registered ConnectionId to the endpoint it was found at; the keys block
        /// duplicate registration and the values are probed by the offline scan; locked on itself.
        /// </summary>
        private readonly Dictionary<ConnectionId, EthernetConfiguration> _connectionIdDictionary;

        private ILoggingChannelFactory _loggingChannelFactory;

        /// <summary>
        /// Fixed mode only: every 10 s tries the configured endpoint, is disabled after a success
        /// and is enabled again when a connection is removed.
        /// </summary>
        private Timer _scanDeviceTimer;

        /// <summary>
        /// Runs TimedScanForOfflineDevices; created by each Start and disposed by Stop.
        /// </summary>
        private Timer _offlineDeviceTimer;

        private IPortListener _portListener;

        private bool _disposed;

        /// <summary>
        /// Set only by Dispose; the broadcast loops check it between packets.
        /// </summary>
        private bool _isCanceled;

        /// <summary>
        /// Created at most once per instance, however often Start is called.
        /// </summary>
        private Thread _ethernetScan;

        private ILoggingChannel _loggingChannel;

        /// <inheritdoc />
        public void Start(IPortListener portListener, ILoggingChannelFactory loggingChannelFactory)
        {
            // The factory is kept so each new EthernetPort can create its own logging channel.
            _loggingChannelFactory = loggingChannelFactory;
            _loggingChannel = loggingChannelFactory.CreateChannel(GetType());
            lock (_listenerSynchObject)
            {
                _portListener = portListener;
            }
            // Captured so the scan thread logs under the caller's activity.
            var currentActivityId = Activity.Current;

            // Later Start calls only replace the listener and create another offline timer.
            if (_ethernetScan == null)
            {
                _ethernetScan = new Thread(() => EthernetScanThread(currentActivityId))
                {
                    IsBackground = true,
                    Name = "Ethernet Device Scanner Thread",
                };
                _ethernetScan.Start();
            }

            // A System.Timers.Timer repeats by default, so the check runs every 30 s.
            _offlineDeviceTimer = new Timer(30000);
            _offlineDeviceTimer.Elapsed += TimedScanForOfflineDevices;
            _offlineDeviceTimer.Enabled = true;
        }

        /// <inheritdoc />
        public void Stop(IPortListener portListener)
        {
            // A different listener is ignored; the scan thread, fixed-mode timer and registered
            // ports stay as they are.
            if (_portListener == portListener)
            {
                lock (_listenerSynchObject)
                {
                    _portListener = null;
                }
                _offlineDeviceTimer.Dispose();
                _offlineDeviceTimer = null;
            }
        }

        /// <summary>
        /// Initialize EthernetPortScanner.
        /// !!!Don't call directly, it's public (only for unit testing)!!!
        /// </summary>
        public EthernetPortScanner() : this(EthernetConfigurationSerializer.Deserialize())
        { }

        /// <summary>
        /// Core constructor that the others chain to; it creates no logging channel, so Start or
        /// the factory overload must run before anything logs.
        /// </summary>
        internal EthernetPortScanner(EthernetConfiguration configuration)
        {
            _configuration = configuration;
            _instanceList = new List<EthernetPort>();
            _connectionIdDictionary = new Dictionary<ConnectionId, EthernetConfiguration>();
            _listenerSynchObject = new object();
        }

        /// <summary>
        /// Replaces the fresh collections with the caller's, so their contents are shared with the
        /// caller.
        /// </summary>
        internal EthernetPortScanner(List<EthernetPort> instanceList, Dictionary<ConnectionId, EthernetConfiguration> connectionIdDictionary,
            EthernetConfiguration ethernetConfiguration)
            : this(ethernetConfiguration)
        {
            _instanceList = instanceList;
            _connectionIdDictionary = connectionIdDictionary;
        }

        /// <summary>
        /// Uses a default EthernetConfiguration.
        /// </summary>
        internal EthernetPortScanner(ILoggingChannelFactory loggingChannelFactory) : this(loggingChannelFactory, new EthernetConfiguration())
        {
        }

        internal EthernetPortScanner(ILoggingChannelFactory loggingChannelFactory, EthernetConfiguration configuration) : this(configuration)
        {
            _loggingChannelFactory = loggingChannelFactory;
            _loggingChannel = loggingChannelFactory.CreateChannel(GetType());
        }

        /// <summary>
        /// ToList returns a copy, so callers can enumerate it while registrations change the
        /// dictionary.
        /// </summary>
        internal IEnumerable<ConnectionId> IdList => _connectionIdDictionary.Keys.ToList();

        /// <summary>
        /// Search for new devices in Ethernet-Net.
        /// </summary>
        /// <param name="activityId">Id of the parent thread  for logging purposes.</param>
        private void EthernetScanThread(ActivityId activityId)
        {
            using (new ActivityBlock(activityId, $"MAP Base - Ethernet Descriptor - EthernetScan"))
            {
                // Auto discovery listens for broadcasts; otherwise the configured endpoint is
                // polled.
                if (_configuration.IsAutoDiscoveryModeEnabled)
                {
                    // Bound to AutoDiscoveryPort for the lifetime of the loop.
                    var listener = new UdpClient(_configuration.AutoDiscoveryPort) {EnableBroadcast = true};

                    while (!_isCanceled)
                    {
                        // Null means cancellation was seen while waiting, which ends the thread.
                        var ethernetConfiguration = WaitForBroadcastConfiguration(new UdpClientWrapper(listener));
                        if (ethernetConfiguration == null)
                        {
                            return;
                        }

                        var currentActivityId = Activity.Current;
                        // Registration runs on a task so the loop returns to listening at once;
                        // its Boolean result is not read.
                        Task<Boolean>.Factory.StartNew(() => RegisterDevice(ethernetConfiguration, currentActivityId));
                    }
                }
                else
                {
                    // In fixed mode the thread only arms the timer and exits; the timer keeps
                    // firing on its own.
                    _scanDeviceTimer = new Timer(10000);
                    _scanDeviceTimer.Elapsed += TimedRegisterDevice;
                    _scanDeviceTimer.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Takes IUdpClient so a substitute client can feed packets.
        /// </summary>
        internal EthernetConfiguration WaitForBroadcastConfiguration(IUdpClient listener)
        {
            _loggingChannel.Log(() => $"Waiting for broadcast...", Severity.Informational);
            // Accepts packets from any sender address.
            var remoteEndPoint = new IPEndPoint(IPAddress.Any, _configuration.AutoDiscoveryPort);
            while (!_isCanceled)
            {
                // Blocks until a packet arrives, so _isCanceled is only checked between packets.
                var data = listener.Receive(remoteEndPoint);
                // checks whether package is TDP, which is the only protocol supported at the moment
                if (data.Length < 9 || Encoding.ASCII.GetString(data, 0, 3) != "TDP")
                {
                    // Layout: "TDP" in bytes 0 to 2, IPv4 address in bytes 3 to 6, port in bytes 7
                    // and 8; anything shorter or with another prefix is skipped.
                    continue;
                }

                // Ip is an uint32 with network byte order (aka Big Endian)
                var deviceIp = new IPAddress(BitConverter.ToUInt32(data, 3));
                // Read in the host's byte order, so on a little-endian host bytes 0x90, 0x1F give
                // port 8080.
                var connectionPort = BitConverter.ToUInt16(data, 7);
                var receivedConfiguration = new EthernetConfiguration(deviceIp, connectionPort);
                _loggingChannel.Log(() => $"Received following device configuration over Broadcast: {receivedConfiguration.GetIpEndpoint()}", Severity.Informational);
                return receivedConfiguration;
}
            return null;
        }

        private void TimedRegisterDevice(Object source, ElapsedEventArgs e)
        {
            // A success disables the timer so the device is not registered again.
            if (RegisterDevice(_configuration, Activity.Current))
            {
                _scanDeviceTimer.Enabled = false;
            }
        }

        private bool RegisterDevice(EthernetConfiguration ethernetConfiguration, ActivityId activityId)
        {
            // The 5 s receive timeout bounds each command's wait; the 1024-byte buffer size
            // matches the receive buffer.
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            socket.ReceiveTimeout = 5000;
            socket.ReceiveBufferSize = 1024;

            var result = RegisterDevice(ethernetConfiguration, new SocketWrapper(socket, _loggingChannel), activityId);
            socket.Dispose();

            return result;
        }

        /// <summary>
        /// Takes ISocket so the connection can be substituted; returns false on any exception.
        /// </summary>
        internal bool RegisterDevice(EthernetConfiguration ethernetConfiguration, ISocket socket, ActivityId activityId)
        {
            using (new ActivityBlock(activityId, $"MAP Base - EthernetDescriptor - RegisterDevice"))
            {
                var ipEndpoint = ethernetConfiguration.GetIpEndpoint();
                ConnectionId connectionId;

                try
                {
                    _loggingChannel.Log(() => $"Trying to connect to device {ipEndpoint}", Severity.Informational);
                    socket.Connect(ipEndpoint);

                    _loggingChannel.Log(() => $"Successfully connected to device {ipEndpoint}", Severity.Informational);

                    // Manufacturer and product id are fixed; arguments run left to right, so "RPN"
                    // is sent before "RSN" on the same connection.
                    connectionId = new ConnectionId(GetPortType(), GetManufacturer(socket), GetProduct(socket), GetProductId(socket), GetSerialNumber(socket));

                    socket.Shutdown(SocketShutdown.Both);
                }
                catch (SocketException exception)
                {
                    _loggingChannel.Log(() => $"Socket exception on endpoint {ipEndpoint}", data => data.Add(exception), Severity.Error);
                    // A false result keeps the fixed-mode timer retrying.
                    return false;
                }
                catch (Exception ex)
                {
                    _loggingChannel.Log(() => "Undefined Exception occured", data => data.Add(ex), Severity.Error);
                    return false;
                }
                finally
                {
                    // Runs on success and failure alike, before any port is created.
                    socket.Close();
                }

                // Reached only after a full query; a device already known still returns true.
                CreateConnection(connectionId, ethernetConfiguration);

                return true;
            }
        }

        private string GetPortType()
        {
            return PortTypes.Ethernet;
        }

        private String GetManufacturer(ISocket socket)
        {
            return "GARLARIO";
        }

        private String GetProduct(ISocket socket)
        {
            return GetDeviceInformationByCommand("RPN", socket);
        }

        private String GetProductId(ISocket socket)
        {
            return "20480";
        }
        internal String GetSerialNumber(ISocket socket)
        {
            return GetDeviceInformationByCommand("RSN", socket);
        }

        /// <summary>
        /// Sends one packed ASCII command and reads the answer with a single Receive.
        /// </summary>
        private String GetDeviceInformationByCommand(string command, ISocket socket)
        {
            byte[] sendbuff = Encoding.ASCII.GetBytes(command);
            byte[] recvBuff = new byte[1024];

            var commandPackage = FileDataFactory.Pack(0, 0, 1024, 1, sendbuff);
            socket.Send(commandPackage.Data);
            _loggingChannel.Log(() => $"Sent command '{command}' to device {socket.RemoteEndPoint}", Severity.Informational);

            var answerLength = socket.Receive(recvBuff);
            // Zero bytes means the peer closed; it is raised as a SocketException so
            // RegisterDevice logs it and returns false.
            if (answerLength == 0)
            {
                throw new SocketException((int) SocketError.ConnectionReset);
            }
            _loggingChannel.Log(() => $"Received answer for command '{command}' from device {socket.RemoteEndPoint}", Severity.Informational);

            // cut head of Packed Data with 9 Byte
            return Encoding.ASCII.GetString(recvBuff, 9, answerLength - 9);
        }

        private void CreateConnection(ConnectionId connectionId, EthernetConfiguration ethernetConfiguration)
        {
            EthernetPort instance;

            // Check and add happen under one lock, so concurrent registration tasks for the same
            // id create only one port.
            lock (_connectionIdDictionary)
            {
                if (_connectionIdDictionary.ContainsKey(connectionId))
                {
                    return;
                }
                _connectionIdDictionary.Add(connectionId, ethernetConfiguration);
            }

            // Built outside the lock; only the first registration of an id reaches here.
            instance = new EthernetPort(connectionId, ethernetConfiguration, _loggingChannelFactory);

            lock (_instanceList)
            {
                _instanceList.Add(instance);
            }

            // The listener is told after the port is already in the list.
            _portListener?.OnNewConnection(instance, connectionId);
        }

        private void RemoveConnection(ConnectionId connectionId)
        {
            EthernetPort instance;

            // The port is taken out of the list, then closed and disposed outside the lock.
            lock (_instanceList)
            {
                instance = _instanceList.FirstOrDefault(p => Equals(p.Id, connectionId));
                if (instance != null)
                {
                    _instanceList.Remove(instance);
                }
            }
            instance?.Close();
            instance?.Dispose();

            lock (_connectionIdDictionary)
            {
                // If the id is already gone, nothing further happens, so removing the same id
                // twice notifies once.
                if (!_connectionIdDictionary.ContainsKey(connectionId))
                {
                    return;
                }
                _connectionIdDictionary.Remove(connectionId);
            }

            // instance is null when no port matched the id.
            _portListener?.OnConnectionLost(instance, connectionId);

            // Re-arms polling so the device can be registered again when it returns.
            if (!_configuration.IsAutoDiscoveryModeEnabled)
            {
                _scanDeviceTimer.Enabled = true;
            }
        }

        /// <summary>
        /// Check all list device connection states and remove offline device configuration from list.
        /// </summary>
        internal void TimedScanForOfflineDevices(Object source, ElapsedEventArgs e)
        {
            // Ids are collected and removed only after the locks are released, since
            // RemoveConnection changes the dictionary being enumerated.
            List<ConnectionId> deviceEntriesToDelete = new List<ConnectionId>();

            lock (_connectionIdDictionary)
            {
                foreach (var device in _connectionIdDictionary)
                {
                    lock (_instanceList)
                    {
                        var item = _instanceList.FirstOrDefault(p => Equals(p.Id, device.Key));
                        if (item != null)
                        {
                            // Ports reporting online are not probed.
                            if (item.Online)
                            {
                                continue;
                            }
                            // An offline port is marked but still probed below, so its id can be
                            // listed twice; the second removal does nothing.
                            deviceEntriesToDelete.Add(device.Key);
                        }
                    }

                    // Reached for offline ports and for ids without a port; a failed TCP connect
                    // marks the device.
                    var address = device.Value.GetIpEndpoint();
                    var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    try
                    {
                        // Connect or throw exception
                        socket.Connect(address);
                    }
                    catch (SocketException)
                    {
                        _loggingChannel.Log(() => $"Device with AvailableID {device.Key} not responding anymore. Remove from AvailableID List.", Severity.Informational);
                        deviceEntriesToDelete.Add(device.Key);
                    }
                    finally
                    {
                        socket.Close();
                        socket.Dispose();
                    }
                }
            }
            deviceEntriesToDelete.ForEach(RemoveConnection);
        }

        /// <inheritdoc />
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }
            if (disposing)
            {
                // Set first so the scan loops stop before timers and ports go away.
                _isCanceled = true;
                _scanDeviceTimer?.Dispose();
                _offlineDeviceTimer?.Dispose();
                ClosePorts();
                // Waits at most 1 s; the thread is a background thread, so it cannot keep the
                // process alive.
                _ethernetScan?.Join(TimeSpan.FromSeconds(1));
            }

            _disposed = true;
        }

        private void ClosePorts()
        {
            lock (_instanceList)
            {
                // Ports are closed and disposed but stay in the list and dictionary.
                foreach (var port in _instanceList)
                {
                    port.Close();
                    port.Dispose();
                }
            }
        }
    }
}
