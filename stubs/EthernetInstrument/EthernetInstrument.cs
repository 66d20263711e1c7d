// Stand-in for the Ethernet instrument (the "TeControl" board) that Port.Ethernet's EthernetPortScanner and
// EthernetPort talk to. The real device cannot be had here. It announces itself by a "TDP" discovery
// datagram, serves TLS as host name TeControl, answers the RPN/RSN queries with its product name and
// serial, and keeps a connection open for data both ways. Address and ports come from the
// EthernetConfiguration it is given, never a fixed one.
namespace EthernetInstrument
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Security;
    using System.Net.Sockets;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using System.Threading;

    using Garlario.CID.Base.Communication.Port.Ethernet.Configuration;
    using Garlario.CID.Base.Communication.Shared.Win32;

    public sealed class EthernetInstrument : IDisposable
    {
        private static readonly Lazy<X509Certificate2> ServerCertificate = new Lazy<X509Certificate2>(CreateCertificate);

        private readonly EthernetConfiguration _configuration;
        private readonly string _productName;
        private readonly string _serialNumber;
        private readonly TcpListener _listener;
        private readonly List<(TcpClient Client, SslStream Stream)> _sessions = new List<(TcpClient, SslStream)>();
        private int _identifications;

        public EthernetInstrument(EthernetConfiguration configuration, string productName, string serialNumber)
        {
            _configuration = configuration;
            _productName = productName;
            _serialNumber = serialNumber;
            _listener = new TcpListener(configuration.IpAddress, configuration.Port);
            _listener.Start();
            new Thread(AcceptLoop) { IsBackground = true, Name = "Instrument stand-in accept" }.Start();
        }

        /// <summary>
        /// The device's self-signed TLS certificate (CN and DNS name TeControl, made once per process); a host trusts it by
        /// adding it to its root store.
        /// </summary>
        public static X509Certificate2 Certificate => ServerCertificate.Value;

        /// <summary>
        /// Frames the host sent that were not RPN/RSN queries.
        /// </summary>
        public BlockingCollection<byte[]> ReceivedFrames { get; } = new BlockingCollection<byte[]>();

        /// <summary>
        /// How many RSN queries were answered, i.e. how often the host identified the device.
        /// </summary>
        public int Identifications => Volatile.Read(ref _identifications);

        /// <summary>
        /// Sends the discovery datagram: "TDP", the IPv4 address in network order and the TCP port
        /// as two bytes little-endian, to the configured address and auto-discovery port.
        /// </summary>
        public void Announce()
        {
            var datagram = Encoding.ASCII.GetBytes("TDP")
                .Concat(_configuration.IpAddress.GetAddressBytes())
                .Concat(BitConverter.GetBytes((ushort)_configuration.Port))
                .ToArray();
            using (var udp = new UdpClient())
            {
                udp.Send(datagram, datagram.Length, new IPEndPoint(_configuration.IpAddress, _configuration.AutoDiscoveryPort));
            }
        }

        /// <summary>
        /// Writes data to every open TLS connection.
        /// </summary>
        public void Send(byte[] data)
        {
            lock (_sessions)
            {
                foreach (var session in _sessions)
                {
                    lock (session.Stream)
                    {
                        session.Stream.Write(data);
                    }
                }
            }
        }

        /// <summary>
        /// The device goes away: no more connections, open ones are dropped.
        /// </summary>
        public void Dispose()
        {
            _listener.Stop();
            lock (_sessions)
            {
                foreach (var session in _sessions)
                {
                    session.Client.Dispose();
                }
                _sessions.Clear();
            }
        }

        private static X509Certificate2 CreateCertificate()
        {
            using (var key = ECDsa.Create(ECCurve.NamedCurves.nistP256))
            {
                // A subject of its own per certificate, so a chain never picks another run's TeControl root.
                var request = new CertificateRequest($"CN=TeControl, O=Instrument stand-in {Guid.NewGuid():N}", key, HashAlgorithmName.SHA256);
                var names = new SubjectAlternativeNameBuilder();
                names.AddDnsName("TeControl");
                request.CertificateExtensions.Add(names.Build());
                request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
                return request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(30));
            }
        }

        /// <summary>
        /// Each connection is served on a thread of its own, so a busy thread pool on the host side
        /// never stalls the device.
        /// </summary>
        private void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = _listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return; // listener stopped
                }
                new Thread(() => Serve(client)) { IsBackground = true, Name = "Instrument stand-in connection" }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            var stream = new SslStream(client.GetStream(), false);
            try
            {
                // A plain TCP probe (connect and close, no TLS) ends here.
                stream.AuthenticateAsServer(Certificate, false, false);
            }
            catch (Exception)
            {
                client.Dispose();
                return;
            }

            lock (_sessions)
            {
                _sessions.Add((client, stream));
            }
            try
            {
                byte[] frame;
                while ((frame = ReadFrame(stream)) != null)
                {
                    var payload = Encoding.ASCII.GetString(frame, 5, Math.Max(0, frame[0] - 5));
                    if (payload == "RPN" || payload == "RSN")
                    {
                        Answer(stream, frame, payload == "RPN" ? _productName : _serialNumber);
                        if (payload == "RSN")
                        {
                            Interlocked.Increment(ref _identifications);
                        }
                    }
                    else
                    {
                        ReceivedFrames.Add(frame);
                    }
                }
            }
            catch (Exception)
            {
                // Connection dropped by either side.
            }
            finally
            {
                lock (_sessions)
                {
                    _sessions.RemoveAll(s => s.Stream == stream);
                }
                client.Dispose();
            }
        }

        /// <summary>
        /// Answers in one write: the query's 5-byte frame header, the query echoed with a zero status
        /// byte (9 bytes in all), then the value.
        /// </summary>
        private static void Answer(SslStream stream, byte[] query, string value)
        {
            var message = query.Skip(5).Take(3).Concat(new byte[] { 0 }).Concat(Encoding.ASCII.GetBytes(value)).ToArray();
            var answer = FileDataFactory.Pack(query[1], (byte)(query[2] >> 4), (short)(((query[2] & 0x0F) << 8) | query[3]), query[4], message);
            lock (stream)
            {
                stream.Write(answer.Data, 0, (int)answer.Size);
            }
        }

        /// <summary>
        /// Reads one frame as FileDataFactory.Pack builds it: the first byte is the length, and a
        /// length that is a multiple of 64 is followed by one pad byte. Null at end of stream.
        /// </summary>
        private static byte[] ReadFrame(Stream stream)
        {
            var first = stream.ReadByte();
            if (first < 0)
            {
                return null;
            }
            var length = Math.Max(first, 1) + (first % 64 == 0 ? 1 : 0);
            var frame = new byte[Math.Max(length, 5)];
            frame[0] = (byte)first;
            stream.ReadExactly(frame, 1, length - 1);
            return frame;
        }
    }
}
