/*
 * Holds the settings the logging service reads: application identity, maximum log file size, a
 * global severity threshold, an in-process flag and per-channel threshold overrides keyed by
 * channel-name prefix. The shorter constructors fill in missing values with this assembly's name
 * and version, a serial number of "Unknown", 9 MB and Info. Every constructor ends in the
 * six-argument one, which rejects null strings. Identity values are fixed after construction,
 * while channel overrides can be set and cleared at any time through a private list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Garlario.MAP.Common.Units.Guards;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.MAP.Services.Logging
{
    public class LoggingConfiguration
    {
        /// <summary>
        /// Per-channel overrides. There is at most one entry per exact prefix, because setting a
        /// prefix first removes any earlier entry for it.
        /// </summary>
        private readonly List<ChannelThreshold> _thresholds = new();

        /// <summary>
        /// Resolved once, on first use by a defaulting constructor. GetExecutingAssembly here
        /// yields the assembly that contains this class, not the host application.
        /// </summary>
        private static readonly Lazy<AssemblyName> DefaultAssemblyName = new(() =>
            Assembly.GetExecutingAssembly().GetName());

        public LoggingConfiguration() : this(
            DefaultAssemblyName.Value.Name,
            UnknownApplicationSerialNumber,
            DefaultAssemblyName.Value.Version.ToString(),
            DefaultMaximumFileSizeInBytes,
            DefaultSeverityThreshold)
        {
        }

        public LoggingConfiguration(bool useInProcessLogging) : this(
            DefaultAssemblyName.Value.Name,
            UnknownApplicationSerialNumber,
            DefaultAssemblyName.Value.Version.ToString(),
            DefaultMaximumFileSizeInBytes,
            DefaultSeverityThreshold,
            useInProcessLogging)
        {
        }

        public LoggingConfiguration(Severity severityThreshold) : this(
            DefaultAssemblyName.Value.Name,
            UnknownApplicationSerialNumber,
            DefaultAssemblyName.Value.Version.ToString(),
            DefaultMaximumFileSizeInBytes,
            severityThreshold)
        {
        }

        public LoggingConfiguration(uint maximumFileSizeInBytes, Severity severityThreshold) : this(
            DefaultAssemblyName.Value.Name,
            UnknownApplicationSerialNumber,
            DefaultAssemblyName.Value.Version.ToString(),
            maximumFileSizeInBytes,
            severityThreshold)
        {
        }

        /// <summary>
        /// Defaults useInProcessLogging to true; the parameterless constructor reaches the same
        /// value through this chain.
        /// </summary>
        public LoggingConfiguration(
            string applicationName,
            string applicationSerialNumber,
            string applicationVersion,
            uint maximumFileSizeInBytes,
            Severity severityThreshold) : this(
            applicationName,
            applicationSerialNumber,
            applicationVersion,
            maximumFileSizeInBytes,
            severityThreshold,
            true)
        {
        }

        public LoggingConfiguration(
            string applicationName,
            string applicationSerialNumber,
            string applicationVersion,
            uint maximumFileSizeInBytes,
            Severity severityThreshold,
            bool useInProcessLogging)
        {
            PreCondition.AssertNotNull(applicationName, nameof(applicationName));
            PreCondition.AssertNotNull(applicationSerialNumber, nameof(applicationSerialNumber));
            PreCondition.AssertNotNull(applicationVersion, nameof(applicationVersion));

            ApplicationName = applicationName;
            ApplicationSerialNumber = applicationSerialNumber;
            ApplicationVersion = applicationVersion;
            MaximumFileSizeInBytes = maximumFileSizeInBytes;
            SeverityThreshold = severityThreshold;
            UseInProcessLogging = useInProcessLogging;
        }

        public bool UseInProcessLogging { get; }

        /// <summary>
        /// 9 * 1024 * 1024 = 9,437,184 bytes.
        /// </summary>
        public const uint DefaultMaximumFileSizeInBytes = 9 * Megabytes; // (9 Megabytes)

        /// <summary>
        /// LogFile also uses this text as the placeholder for empty header attributes and as its
        /// xsdversion value.
        /// </summary>
        public const string UnknownApplicationSerialNumber = "Unknown";
        public const Severity DefaultSeverityThreshold = Severity.Info;
        private const uint Megabytes = 1024 * 1024;

        public uint MaximumFileSizeInBytes { get; }
        public string ApplicationSerialNumber { get; }
        public string ApplicationName { get; }
        public string ApplicationVersion { get; }
        public Severity SeverityThreshold { get; }

        /// <summary>
        /// Removes only an entry whose prefix matches exactly; overrides for longer or shorter
        /// prefixes stay in place.
        /// </summary>
        public void ClearChannelSeverityThreshold(string channelNamePrefix)
        {
            PreCondition.AssertNotNullOrEmpty(channelNamePrefix, nameof(channelNamePrefix));
            _thresholds.RemoveAll(t => t.ChannelNamePrefix == channelNamePrefix);
        }

        /// <summary>
        /// Returns the severity of the longest configured prefix that the channel name starts with,
        /// or null if none matches. Example: with "Net" set to Warning and "Net.Http" set to Error,
        /// "Net.Http.Client" gets Error, "Net.Tcp" gets Warning and "Db" gets null. The cast to
        /// Severity? makes FirstOrDefault return null when nothing matches, instead of the enum's
        /// default value.
        /// </summary>
        public Severity? GetChannelSeverityThreshold(string channelName)
        {
            PreCondition.AssertNotNullOrEmpty(channelName, nameof(channelName));
            if (_thresholds.Count == 0)
                return null;
            return _thresholds
                .Where(t => channelName.StartsWith(t.ChannelNamePrefix))
                .OrderByDescending(t => t.ChannelNamePrefix.Length)
                .Select(t => (Severity?)t.Severity)
                .FirstOrDefault();
        }

        /// <summary>
        /// Replaces any existing override for the same prefix, so repeated calls still leave one
        /// entry.
        /// </summary>
        public void SetChannelSeverityThreshold(string channelNamePrefix, Severity severityThreshold)
        {
            PreCondition.AssertNotNullOrEmpty(channelNamePrefix, nameof(channelNamePrefix));

            ClearChannelSeverityThreshold(channelNamePrefix);
            _thresholds.Add(new ChannelThreshold(channelNamePrefix, severityThreshold));
        }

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
