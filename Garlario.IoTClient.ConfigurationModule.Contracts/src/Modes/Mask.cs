/*
 * Mode variant carrying one string Value, set at construction and readable but not changeable
 * afterwards.
 */
using Garlario.MAP.Common.Units.Guards;

namespace Garlario.IoTClient.ConfigurationModule.Contracts.Modes
{
    public class Mask : ObfuscationMode
    {
        public Mask([NotNull] string value) => Value = value;

        public string Value { get; }
    }
}
