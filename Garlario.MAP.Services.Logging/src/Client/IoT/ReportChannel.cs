/*
 * Turns key/value reports into Info-level entries with a fixed text prefix, on one logging channel
 * created for this type. Numeric overloads format with the invariant culture and pass the text on
 * to the string overloads. The dictionary overloads call the named overload once per entry, so
 * every path ends in one of the two string methods.
 */
using System.Collections.Generic;
using System.Globalization;
using Garlario.MAP.Common.Units.Guards;
using Garlario.MAP.Contracts.Services.Logging;
using Garlario.MAP.Contracts.Services.Logging.IoT;

namespace Garlario.MAP.Services.Logging.Client.IoT
{
    internal class ReportChannel : IReportChannel
    {
        private readonly ILoggingChannel _channel;

        public ReportChannel([NotNull] ILoggingChannelFactory loggingChannelFactory)
        {
            PreCondition.AssertNotNull(loggingChannelFactory, nameof(loggingChannelFactory));

            _channel = loggingChannelFactory.CreateChannel(typeof(ReportChannel));
        }

        public void Report([NotNull] string key, string value)
        {
            PreCondition.AssertNotNull(key, nameof(key));

            // Example: key "temp" and value "21" give "IoT Data Reported: temp=21"; a null value
            // is allowed and leaves the text after '=' empty.
            _channel.Log(() => $"IoT Data Reported: {key}={value}", Severity.Info);
        }

        public void Report([NotNull] string key, int value) =>
            Report(key, value.ToString(CultureInfo.InvariantCulture));

        /// <summary>
        /// Invariant formatting keeps the text independent of the machine culture, e.g. 2.5 becomes
        /// "2.5" and never "2,5".
        /// </summary>
        public void Report([NotNull] string key, double value) =>
            Report(key, value.ToString(CultureInfo.InvariantCulture));

        public void Report([NotNull] string key, [NotNull] string name, string value)
        {
            PreCondition.AssertNotNull(key, nameof(key));
            PreCondition.AssertNotNull(name, nameof(name));

            // Example: key "pump", name "a" and value "3" give "IoT Data Reported: pump(a)=3".
            _channel.Log(() => $"IoT Data Reported: {key}({name})={value}", Severity.Info);
        }

        public void Report([NotNull] string key, [NotNull] string name, int value) =>
            Report(key, name, value.ToString(CultureInfo.InvariantCulture));

        public void Report([NotNull] string key, [NotNull] string name, double value) =>
            Report(key, name, value.ToString(CultureInfo.InvariantCulture));

        public void Report([NotNull] string key, [NotNull] IDictionary<string, int> values)
        {
            PreCondition.AssertNotNull(key, nameof(key));
            PreCondition.AssertNotNull(values, nameof(values));

            // Each pair becomes its own log entry, in dictionary enumeration order; an empty
            // dictionary logs nothing.
            foreach (var valuePair in values)
            {
                Report(key, valuePair.Key, valuePair.Value);
            }
        }

        public void Report([NotNull] string key, [NotNull] IDictionary<string, double> values)
        {
            PreCondition.AssertNotNull(key, nameof(key));
            PreCondition.AssertNotNull(values, nameof(values));

            foreach (var valuePair in values)
            {
                Report(key, valuePair.Key, valuePair.Value);
            }
        }
    }
}
