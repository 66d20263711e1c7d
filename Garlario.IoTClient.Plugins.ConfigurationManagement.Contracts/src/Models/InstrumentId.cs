/*
 * Identifies an instrument by type, serial number and size, all fixed at construction, and prints
 * them as Type-SerialNumber.Size.
 */
namespace Garlario.IoTClient.Plugins.ConfigurationManagement.Contracts.Models
{
    public class InstrumentId
    {
        public InstrumentId(string type, string serialNumber, int size)
        {
            Type = type;
            SerialNumber = serialNumber;
            Size = size;
        }

        public string Type { get; }

        public string SerialNumber { get; }

        public int Size { get; }

        public override string ToString()
        {
            // Example: type "A", serial "123" and size 4 give "A-123.4".
            return $"{Type}-{SerialNumber}.{Size}";
        }
    }

    /// <summary>
    /// Placeholder instance with empty type and serial and zero size, used by NullSoftwareInfo in
    /// place of null.
    /// </summary>
    public sealed class NullInstrumentId : InstrumentId
    {
        public NullInstrumentId() : base(string.Empty, string.Empty, 0)
        {
        }
    }
}
