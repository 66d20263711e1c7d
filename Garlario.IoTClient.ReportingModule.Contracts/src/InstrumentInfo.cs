/*
 * Holds an instrument's platform, serial number and size, which ReportingMessage copies into its
 * own properties and joins into InstrumentId.
 */
using Garlario.MAP.Common.Units.Guards;

namespace Garlario.IoTClient.ReportingModule.Contracts
{
    public class InstrumentInfo
    {
        public InstrumentInfo
            (
                [NotNull]
                string platform,
                [NotNull]
                string serialNumber,
                [NotNull]
                int instrumentSize)
        {
            PreCondition.AssertNotNull(platform, nameof(platform));
            PreCondition.AssertNotNull(serialNumber, nameof(serialNumber));
            PreCondition.AssertNotNull(instrumentSize, nameof(instrumentSize));

            Platform = platform;
            SerialNumber = serialNumber;
            InstrumentSize = instrumentSize;
        }

        public string Platform { get; }

        public string SerialNumber { get; }

        /// <summary>
        /// The type is nullable, but the constructor always assigns an int, so an InstrumentInfo
        /// never holds null here.
        /// </summary>
        public int? InstrumentSize { get; }
    }
}
