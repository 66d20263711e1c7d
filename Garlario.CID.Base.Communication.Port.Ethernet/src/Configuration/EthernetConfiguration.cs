namespace Garlario.CID.Base.Communication.Port.Ethernet.Configuration
{
    using System;
    using System.Linq;
    using System.Net;
    using System.Xml.Serialization;

    using Garlario.MAP.Contracts.Services.Logging;

    /// <summary>
    ///     Represents the physical port used for a specific Ethernet connection.<br />
    ///     The IP address used to set up a TCP connection to the device can be configured with the <see cref="IpAddress" />.
    ///     <see cref="IPAddress" />.<br />
    ///     The IP address pattern in the example below shows a device configured with address 192.168.1.12 and uses port 50.
    ///     <example>
    ///         // Initialize object and configure with IP address
    ///         EthernetConfiguration commConfiguration = new EthernetConfiguration( IPAddress.Parse("192.168.1.12"), 50 );
    ///     </example>
    /// </summary>
    [Serializable]
    public class EthernetConfiguration
    {
        #region Fields

        /// <summary>
        /// The port.
        /// </summary>
        private int port;

        /// <summary>
        /// The auto discovery port.
        /// </summary>
        private int autodiscoveryPort;

        /// <summary>
        /// The logging channel.
        /// </summary>
        private readonly ILoggingChannel _loggingChannel;

        #endregion

        /// <summary>
        ///     Initializes a new instance of the <see cref="EthernetConfiguration" /> class.
        /// </summary>
        public EthernetConfiguration()
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="EthernetConfiguration" /> class.
        /// </summary>
        /// <param name="loggingChannel">
        ///     Logging Channel.
        /// </param>
        internal EthernetConfiguration(ILoggingChannel loggingChannel)
        {
            this._loggingChannel = loggingChannel;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="EthernetConfiguration" /> class.
        /// </summary>
        /// <param name="ipAddress">
        ///     IP address <see cref="IPAddress" /> used to setup TCP connection with device.
        /// </param>
        /// <param name="port">
        ///     Destination port used to connect device.
        /// </param>
        public EthernetConfiguration(IPAddress ipAddress, int port)
            : this()
        {
            this.IpAddress = ipAddress;
            this.Port = port;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="EthernetConfiguration" /> class.
        /// </summary>
        /// <param name="ipAddress">
        ///     IP address <see cref="IPAddress" /> used to setup TCP connection with device.
        /// </param>
        /// <param name="port">
        ///     Destination port used to connect device.
        /// </param>
        /// <param name="loggingChannel">
        ///     Logging Channel.
        /// </param>
        internal EthernetConfiguration(IPAddress ipAddress, int port, ILoggingChannel loggingChannel)
            : this(ipAddress, port)
        {
            this._loggingChannel = loggingChannel;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="EthernetConfiguration" /> class.
        /// </summary>
        /// <param name="hostname">
        ///     The hostname <see cref="string" /> used to setup TCP connection with device.
        /// </param>
        /// <param name="port">
        ///     Destination port used to connect device.
        /// </param>
        public EthernetConfiguration(string hostname, int port)
            : this()
        {
            this.Hostname = hostname;
            this.Port = port;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="EthernetConfiguration" /> class.
        /// </summary>
        /// <param name="hostname">
        ///     The hostname <see cref="string" /> used to setup TCP connection with device.
        /// </param>
        /// <param name="port">
        ///     Destination port used to connect device.
        /// </param>
        /// <param name="loggingChannel">
        ///     Logging Channel.
        /// </param>
        internal EthernetConfiguration(string hostname, int port, ILoggingChannel loggingChannel)
            : this(hostname, port)
        {
            this._loggingChannel = loggingChannel;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="EthernetConfiguration" /> class.
        /// </summary>
        /// <param name="autoDiscoveryPort">
        ///     Port used for auto-discovery
        /// </param>
        public EthernetConfiguration(int autoDiscoveryPort)
            : this()
        {
            // Only the auto-discovery flag and port are set here; the IP address, hostname and
            // port stay at their defaults.
            this.IsAutoDiscoveryModeEnabled = true;
            this.AutoDiscoveryPort = autoDiscoveryPort;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="EthernetConfiguration" /> class.
        /// </summary>
        /// <param name="autoDiscoveryPort">
        ///     Port used for auto-discovery
        /// </param>
        /// <param name="loggingChannel">
        ///     Logging Channel.
        /// </param>
        internal EthernetConfiguration(int autoDiscoveryPort, ILoggingChannel loggingChannel)
            : this(autoDiscoveryPort)
        {
            this._loggingChannel = loggingChannel;
            // The chained constructor has already set these two values; setting them again yields
            // the same state.
            this.IsAutoDiscoveryModeEnabled = true;
            this.AutoDiscoveryPort = autoDiscoveryPort;
        }

        #region Properties

        /// <summary>
        ///     Gets or sets the used port.
        /// </summary>
        /// <value>
        ///     The port to be used.
        /// </value>
        /// <exception cref="ArgumentOutOfRangeException">
        ///     If port number is not in the range 0 to 65535
        /// </exception>
        public int Port
        {
            get
            {
                return this.port;
            }

            set
            {
                // The check runs before the assignment, so a rejected value leaves the previous
                // port unchanged.
                this.CheckPort(value);
                this.port = value;
            }
        }

        /// <summary>
        ///     Gets or sets the IP address.
        /// </summary>
        /// <value>
        ///     The IP address to be used.
        /// </value>
        [XmlIgnore]
        public IPAddress IpAddress
        {
            get
            {
                // Only the string form is stored, so XmlSerializer round-trips the address through
                // IpAddressString while this property is ignored.
                if (IPAddress.TryParse(this.IpAddressString, out var result))
                {
                    return result;
                }

                this._loggingChannel?.Log(
                    () => "Configured IpAddressString could not be parsed, returning 0.0.0.0 IP instead",
                    Severity.Error);

                return new IPAddress(0);
            }

            set
            {
                // Assigning null throws NullReferenceException here.
                this.IpAddressString = value.ToString();
            }
        }

        /// <summary>
        ///     Gets or sets the IP address.
        /// </summary>
        /// <value>
        ///     The IP address to be used.
        /// </value>
        public string IpAddressString { get; set; }

        /// <summary>
        ///     Gets or sets the hostname.
        /// </summary>
        /// <value>
        ///     The hostname to be resolved and used.
        /// </value>
        public string Hostname { get; set; }

        /// <summary>
        /// Returns the endpoint defined by the configuration
        /// </summary>
        /// <returns>
        /// The IP end point.
        /// </returns>
        public IPEndPoint GetIpEndpoint()
        {
            // A hostname takes precedence over the IP address whenever it is non-empty.
            if (!string.IsNullOrEmpty(this.Hostname))
            {
                try
                {
                    // Only the first resolved address is used, which may be IPv6 even when an IPv4
                    // address also exists. An empty address list throws in First and falls through
                    // to the catch.
                    return new IPEndPoint(Dns.GetHostEntry(this.Hostname).AddressList.First(), this.Port);
                }
                catch
                {
                    // Every resolution failure falls back to the configured IP, so callers cannot
                    // tell which source the endpoint came from.
                    this._loggingChannel?.Log(
                        () => "Configured Hostname could not be resolved, returning configured IP instead",
                        Severity.Error);
                }
            }

            return new IPEndPoint(this.IpAddress, this.Port);
        }

        /// <summary>
        ///     Gets or sets a value indicating whether the autodiscovery mode is enabled.
        /// </summary>
        /// <value>
        ///     A <see cref="bool" /> indicating that the autodiscovery mode of the electronic board is enabled.
        /// </value>
        public bool IsAutoDiscoveryModeEnabled { get; set; }

        /// <summary>
        ///     Gets or sets the used Port for auto-discovery
        /// </summary>
        /// <value>
        ///     The auto discovery port.
        /// </value>
        public int AutoDiscoveryPort
        {
            get
            {
                return this.autodiscoveryPort;
            }

            set
            {
                this.CheckPort(value);
                this.autodiscoveryPort = value;
            }
        }

        /// <summary>
        /// An exception is thrown if the <see cref="port"/> value is unvalid.
        /// </summary>
        /// <param name="port">
        /// The port number
        /// </param>
        private void CheckPort(int port)
        {
            // The inclusive range 0 to 65535 covers every 16-bit port; 0 is accepted although it
            // is not a usable destination port.
            if (port >= 0 && port <= 65535)
            {
                // no exception
                return;
            }

            // When the instance was created without a logging channel, for example by
            // XmlSerializer through the parameterless constructor, nothing is logged and only the
            // exception remains.
            this._loggingChannel?.Log(() => "Configured port is out of range", Severity.Error);
            throw new ArgumentOutOfRangeException(nameof(port));
        }

        #endregion
    }
}
