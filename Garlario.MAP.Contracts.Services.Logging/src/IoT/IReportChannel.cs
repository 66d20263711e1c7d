/*
 * Obsolete reporting contract that takes values under a key that must not be null. A value can be
 * a string, int or double, on its own or with a name, or a dictionary of named int or double
 * values; the attribute points callers elsewhere.
 */
using System;
using System.Collections.Generic;
using Garlario.MAP.Common.Units.Guards;

namespace Garlario.MAP.Contracts.Services.Logging.IoT
{
    [Obsolete("This contract is obsolete and will be removed soon. " +
              "Please use some of the new contracts from Garlario.MAP.Contracts.IoT package instead.")]
    public interface IReportChannel
    {
        void Report([NotNull] string key, string value);
        void Report([NotNull] string key, int value);
        void Report([NotNull] string key, double value);
        void Report([NotNull] string key, [NotNull] string name, int value);
        void Report([NotNull] string key, [NotNull] string name, double value);
        void Report([NotNull] string key, [NotNull] string name, string value);
        void Report([NotNull] string key, [NotNull] IDictionary<string, int> values);
        void Report([NotNull] string key, [NotNull] IDictionary<string, double> values);
    }
}
