/*
 * Tests EthernetPort and EthernetPortScanner against an EthernetInstrument on loopback ports
 * picked afresh for each test. The scanner reports devices through the Listener, either from UDP
 * announcements or, without auto-discovery, from its timer scan of the fixed address. An opened
 * port passes frames to the instrument and hands received bytes to the Observer. The class fixture
 * trusts the instrument's certificate in the CurrentUser Root store for the whole class and
 * removes it afterwards.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using Garlario.CID.API.Shared.Exceptions;
using Garlario.CID.Base.Communication.IcpProtocol;
using Garlario.CID.Base.Communication.Port.Ethernet;
using Garlario.CID.Base.Communication.Port.Ethernet.Configuration;
using Garlario.CID.Base.Communication.Shared;
using Garlario.CID.Base.Communication.Shared.Win32;
using Garlario.MAP.Contracts.Services.Logging;
using Instrument = EthernetInstrument.EthernetInstrument;

namespace Garlario.CID.Ethernet.Tests;

/// <summary>
/// The host trusts the stand-in's self-signed TeControl certificate through the .NET CurrentUser Root
/// store for the run (the project's validation stays as it is); it is removed afterwards.
/// </summary>
public sealed class TrustedInstrumentCertificate : IDisposable
{
    /// <summary>
    /// Rebuilt from RawData, so only the public certificate goes into the store and no private key.
    /// </summary>
    private readonly X509Certificate2 _certificate = X509CertificateLoader.LoadCertificate(Instrument.Certificate.RawData);

    public TrustedInstrumentCertificate() => Change(store => store.Add(_certificate));

    public void Dispose() => Change(store => store.Remove(_certificate));

    /// <summary>
    /// Opens the Root store read-write for a single change and disposes it at once.
    /// </summary>
    private static void Change(Action<X509Store> change)
    {
        using var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
        store.Open(OpenFlags.ReadWrite);
        change(store);
    }
}

/// <summary>
/// As an xUnit class fixture, the certificate is added once before this class's tests and removed
/// after all of them.
/// </summary>
public class EthernetTests : IClassFixture<TrustedInstrumentCertificate>
{
    /// <summary>
    /// The model and serial number match the values each test passes to the instrument.
    /// </summary>
    private static readonly ConnectionId Expected = new("ETH", "GARLARIO", "TeControl", "20480", "SN-0042");
    private readonly ILoggingChannelFactory _log = NullLogging.Factory;
    /// <summary>
    /// xUnit creates a new class instance for each test, so each test starts with empty New and
    /// Lost collections.
    /// </summary>
    private readonly Listener _listener = new();

    [Fact]
    public void AutoDiscoveryRegistersTheDeviceOnce()
    {
        var config = Config(autoDiscovery: true);
        using var instrument = new Instrument(config, "TeControl", "SN-0042");
        using var scanner = new EthernetPortScanner(config);
        scanner.Start(_listener, _log);

        var (port, id) = Discover(instrument);
        Assert.Equal(Expected, id);
        Assert.Equal(Expected, port.Id);

        // A fresh announcement must be answered by another identification, proving the scanner
        // handled it. The short sleep then gives a duplicate registration time to appear before
        // asserting there is none.
        var identified = instrument.Identifications;
        instrument.Announce();
        Assert.True(SpinWait.SpinUntil(() => instrument.Identifications > identified, 10000));
        Thread.Sleep(300);
        Assert.Empty(_listener.New);
    }

    [Fact]
    public void FixedAddressRegistersTheDeviceOnTheTimer()
    {
        var config = Config(autoDiscovery: false);
        using var instrument = new Instrument(config, "TeControl", "SN-0042");
        using var scanner = new EthernetPortScanner(config);
        scanner.Start(_listener, _log);

        // Without auto-discovery, registration comes only from the scanner's timer, hence the long
        // 30-second wait.
        Assert.True(_listener.New.TryTake(out var found, 30000));
        Assert.Equal(Expected, found.Id);
    }

    [Fact]
    public void OpenSendReceiveClose()
    {
        var config = Config(autoDiscovery: false);
        using var instrument = new Instrument(config, "TeControl", "SN-0042");
        using var port = new EthernetPort(Expected, config, _log);
        var observer = new Observer();
        port.Register(observer);
        port.Open();

        // The instrument must receive exactly the packed bytes of frame.Data.
        var frame = FileDataFactory.Pack(1, 2, 0x123, 7, new byte[] { 10, 20, 30 });
        port.Send(frame);
        Assert.True(instrument.ReceivedFrames.TryTake(out var received, 10000));
        Assert.Equal(frame.Data, received);

        instrument.Send(new byte[] { 5, 6, 7 });
        Assert.True(observer.Data.TryTake(out var data, 10000));
        Assert.Equal(new byte[] { 5, 6, 7 }, data);

        // After Close the same port object must open and pass data again.
        port.Close();
        Assert.False(port.Online);

        port.Open();
        port.Send(frame);
        Assert.True(instrument.ReceivedFrames.TryTake(out _, 10000));
        instrument.Send(new byte[] { 8 });
        // The first receive thread may have handed on the empty read that ended it.
        while (observer.Data.TryTake(out data, 10000) && data.Length == 0)
        {
        }
        Assert.Equal(new byte[] { 8 }, data);
    }

    [Fact]
    public void DisposingAnOpenPortEndsItsReceiveThreadQuietly()
    {
        var config = Config(autoDiscovery: false);
        using var instrument = new Instrument(config, "TeControl", "SN-0042");
        var port = new EthernetPort(Expected, config, _log);
        var observer = new Observer();
        port.Register(observer);
        port.Open();

        // Disposing while the receive thread is blocked must not report an exception to observers
        // within the second waited.
        port.Dispose();

        Assert.False(observer.Exceptions.TryTake(out _, 1000));
    }

    [Fact]
    public void InstrumentGoneRaisesConnectionLost()
    {
        var config = Config(autoDiscovery: true);
        // No using here, because the instrument is disposed halfway to cut the connection.
        var instrument = new Instrument(config, "TeControl", "SN-0042");
        using var scanner = new EthernetPortScanner(config);
        scanner.Start(_listener, _log);
        var (port, id) = Discover(instrument);
        port.Open();
        // Calls the scanner's timer callback directly, so the offline check runs now. While the
        // port is open and the instrument alive, no loss is reported.
        scanner.TimedScanForOfflineDevices(null, null);
        Assert.Empty(_listener.Lost);

        instrument.Dispose();
        // The port must first notice the closed connection; only then does the next scan report
        // the loss, with the same port object and ID.
        Assert.True(SpinWait.SpinUntil(() => !((EthernetPort)port).Online, 10000));
        scanner.TimedScanForOfflineDevices(null, null);

        Assert.True(_listener.Lost.TryTake(out var lost, 10000));
        Assert.Equal(id, lost.Id);
        Assert.Same(port, lost.Port);
    }

    [Fact]
    public void SendOnAClosedPortRaisesPortException()
    {
        var config = Config(autoDiscovery: false);
        using var instrument = new Instrument(config, "TeControl", "SN-0042");
        using var port = new EthernetPort(Expected, config, _log);
        port.Open();
        port.Close();

        // Sending on a closed port throws PortException carrying this specific error code.
        var exception = Assert.Throws<PortException>(() => port.Send(FileDataFactory.Pack(0, 0, 1, 1, new byte[] { 1 })));
        Assert.Equal(PortException.ErrorCode.PortIsClosedNoExceptionForIcp, exception.PortError);
    }

    /// <summary>The device announces itself until the scanner has bound its discovery port and registered it.</summary>
    private (IPort Port, ConnectionId Id) Discover(Instrument instrument)
    {
        // Up to 40 rounds of 500 ms, about 20 seconds. The announcement repeats because the
        // scanner may not yet be bound when the first one is sent.
        for (var i = 0; i < 40; i++)
        {
            instrument.Announce();
            if (_listener.New.TryTake(out var found, 500))
            {
                return found;
            }
        }
        throw new TimeoutException("device not discovered");
    }

    private static EthernetConfiguration Config(bool autoDiscovery)
    {
        // Binding to port 0 lets the system pick free ports. Both sockets are released before
        // returning, so the instrument and port can bind them.
        using var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        var tcp = new TcpListener(IPAddress.Loopback, 0);
        tcp.Start();
        // The TCP port is read after Start, once the listener has been bound.
        var config = new EthernetConfiguration(IPAddress.Loopback, ((IPEndPoint)tcp.LocalEndpoint).Port)
        {
            IsAutoDiscoveryModeEnabled = autoDiscovery,
            AutoDiscoveryPort = ((IPEndPoint)udp.Client.LocalEndPoint!).Port,
        };
        tcp.Stop();
        return config;
    }

    /// <summary>
    /// BlockingCollection lets the tests wait with a timeout through TryTake.
    /// </summary>
    private sealed class Listener : IPortListener
    {
        public BlockingCollection<(IPort Port, ConnectionId Id)> New { get; } = new();
        public BlockingCollection<(IPort Port, ConnectionId Id)> Lost { get; } = new();
        public void OnNewConnection(IPort port, ConnectionId connectionId) => New.Add((port, connectionId));
        public void OnConnectionLost(IPort port, ConnectionId connectionId) => Lost.Add((port, connectionId));
    }

    private sealed class Observer : IPortObserver
    {
        public BlockingCollection<byte[]> Data { get; } = new();
        public BlockingCollection<Exception> Exceptions { get; } = new();
        /// <summary>
        /// Copies only the first length bytes of the buffer; a zero length gives an empty array,
        /// which the reconnect loop skips.
        /// </summary>
        public void OnDataReceived(IPort sender, byte[] message, uint length) => Data.Add(message.Take((int)length).ToArray());
        public void OnExceptionOccurred(IPort sender, Exception exception) => Exceptions.Add(exception);
    }
}
