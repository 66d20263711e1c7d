using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Garlario.MAP.Contracts.Services.Logging.Configuration
{
    /// <summary>
    /// Configuration settings for a reference of the <see cref="ILogger"/>
    /// </summary>
    public class LoggingConfiguration
    {
        /// <summary>
        /// Get the default folder for log files, located below %CommonApplicationData%.
        /// </summary>
        public static readonly Lazy<string> DefaultLogFilePath = new Lazy<string>(() => $@"{Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)}\Garlario\LogFiles");

        /// <summary>
        /// Default maximum file size for a log file in bytes
        /// </summary>
        public const uint DefaultMaximumFileSizeInBytes = 9 * Megabytes;

        /// <summary>
        /// Place holder for an unknown application serial number
        /// </summary>
        public const string UnknownApplicationSerialNumber = "Unknown";

        /// <summary>
        /// Default log severity threshold
        /// </summary>
        public const Severity DefaultSeverityThreshold = Severity.Info;

        /// <summary>
        /// Number of bytes per megabyte
        /// </summary>
        private const uint Megabytes = 1024 * 1024;

        /// <summary>
        /// This names the assembly that holds this class, not the host application, so the default
        /// name and version describe this library.
        /// </summary>
        private static readonly Lazy<AssemblyName> DefaultAssemblyName = new Lazy<AssemblyName>(() => Assembly.GetExecutingAssembly().GetName());

        private readonly List<ChannelThreshold> _thresholds = new List<ChannelThreshold>();

        /// <summary>
        /// Creates a new <see cref="LoggingConfiguration"/>
        /// </summary>
        public LoggingConfiguration()
            : this(DefaultAssemblyName.Value.Name, UnknownApplicationSerialNumber, DefaultAssemblyName.Value.Version.ToString(), DefaultLogFilePath.Value, DefaultMaximumFileSizeInBytes, DefaultSeverityThreshold)
        {
        }

        /// <summary>
        /// Creates a new <see cref="LoggingConfiguration"/>
        /// </summary>
        public LoggingConfiguration(Severity severityThreshold)
            : this(DefaultAssemblyName.Value.Name, UnknownApplicationSerialNumber, DefaultAssemblyName.Value.Version.ToString(), DefaultLogFilePath.Value, DefaultMaximumFileSizeInBytes, severityThreshold)
        {
        }

        /// <summary>
        /// Creates a new <see cref="LoggingConfiguration"/>
        /// </summary>
        public LoggingConfiguration(uint maximumFileSizeInBytes, string logFilePath, Severity severityThreshold)
            :this(DefaultAssemblyName.Value.Name, UnknownApplicationSerialNumber, DefaultAssemblyName.Value.Version.ToString(), logFilePath, maximumFileSizeInBytes, severityThreshold)
        {
        }

        /// <summary>
        /// Creates a new <see cref="LoggingConfiguration"/>
        /// </summary>
        public LoggingConfiguration(string applicationName, string applicationSerialNumber, string applicationVersion, string logFilePath, uint maximumFileSizeInBytes, Severity severityThreshold)
        {
            if (applicationName == null) { throw new ArgumentNullException(nameof(applicationName)); }
            if (applicationSerialNumber == null) { throw new ArgumentNullException(nameof(applicationSerialNumber)); }
            if (applicationVersion == null) { throw new ArgumentNullException(nameof(applicationVersion)); }
            // Unlike the other strings, an empty path is rejected too, while empty name, serial
            // number and version are allowed.
            if (string.IsNullOrEmpty(logFilePath)) { throw new ArgumentNullException(nameof(logFilePath)); }

            ApplicationName = applicationName;
            ApplicationSerialNumber = applicationSerialNumber;
            ApplicationVersion = applicationVersion;
            LogFilePath = logFilePath;
            // Zero is not rejected here, and the size is taken as given.
            MaximumFileSizeInBytes = maximumFileSizeInBytes;
            SeverityThreshold = severityThreshold;
        }

        /// <summary>
        /// Get the maximum file size in bytes
        /// </summary>
        public uint MaximumFileSizeInBytes { get; }

        /// <summary>
        /// Get the application serial number
        /// </summary>
        public string ApplicationSerialNumber { get; }

        /// <summary>
        /// Get the application name
        /// </summary>
        public string ApplicationName { get; }

        /// <summary>
        /// Get the application version
        /// </summary>
        public string ApplicationVersion { get; }

        /// <summary>
        /// Get the log file path
        /// </summary>
        public string LogFilePath { get; }

        /// <summary>
        /// Get the default severity threshold
        /// </summary>
        public Severity SeverityThreshold { get; }

        /// <summary>
        /// Removes the threshold set for exactly this prefix. Clearing a prefix that has no
        /// threshold does nothing.
        /// </summary>
        public void ClearChannelSeverityThreshold(string channelNamePrefix)
        {
            if (string.IsNullOrEmpty(channelNamePrefix)) { throw new ArgumentNullException(nameof(channelNamePrefix)); }
            // Only an exact prefix match is removed; longer prefixes that start with this one keep
            // their own thresholds.
            _thresholds.RemoveAll(t => t.ChannelNamePrefix == channelNamePrefix);
        }

        /// <summary>
        /// Get the channel severity threshold.
        ///
        /// Uses a "longest match wins" approach by comparing channel name with supported channel name prefixes.
        /// </summary>
        /// <param name="channelName">The channel name</param>
        public Severity? GetChannelSeverityThreshold(string channelName)
        {
            if (string.IsNullOrEmpty(channelName)) { throw new ArgumentNullException(nameof(channelName)); }
            // With no channel thresholds there is nothing to match, so the channel uses the
            // default threshold.
            if (_thresholds.Count == 0) { return null; }

            // Each channel matches the threshold with the longest prefix it starts with, e.g.
            // prefixes "Net" and "Net.Http" both match "Net.Http.Client", and "Net.Http" wins. No
            // match gives null so the caller can fall back to SeverityThreshold. StartsWith here
            // is culture-sensitive and case-sensitive.
            return _thresholds
                   .Where(t => channelName.StartsWith(t.ChannelNamePrefix))
                   .OrderByDescending(t => t.ChannelNamePrefix.Length)
                   .Select(t => (Severity?)t.Severity)
                   .FirstOrDefault();
        }

        /// <summary>
        /// Sets or replaces the threshold for channels whose names start with this prefix.
        /// </summary>
        public void SetChannelSeverityThreshold(string channelNamePrefix, Severity severityThreshold)
        {
            if (string.IsNullOrEmpty(channelNamePrefix)) { throw new ArgumentNullException(nameof(channelNamePrefix)); }
            // Removing any earlier entry first keeps at most one threshold per prefix, so setting
            // the same prefix twice replaces its severity instead of leaving two entries with
            // equal length for the lookup to choose between.
            ClearChannelSeverityThreshold(channelNamePrefix);
            _thresholds.Add(new ChannelThreshold(channelNamePrefix, severityThreshold));
        }

        /// <summary>
        /// Pairs a channel-name prefix with its severity. It cannot change after creation, so a
        /// threshold is altered only by replacing the entry.
        /// </summary>
        private class ChannelThreshold
        {
            public ChannelThreshold(string channelNamePrefix, Severity severity)
            {
                ChannelNamePrefix = channelNamePrefix;
                Severity = severity;
            }

            public string ChannelNamePrefix { get; }

            public Severity Severity { get; }
        }
    }
}
