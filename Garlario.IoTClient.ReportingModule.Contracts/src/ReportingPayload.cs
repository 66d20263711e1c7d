/*
 * Bundles the payload bytes with their type name and version, and ReportingMessage copies all
 * three values into its own properties.
 */
using Garlario.MAP.Common.Units.Guards;

namespace Garlario.IoTClient.ReportingModule.Contracts
{
    public class ReportingPayload
    {
        public byte[] Payload { get; }

        public string PayloadType { get; }

        public int PayloadVersion { get; }

        public ReportingPayload
        (
            [NotNull]
            byte[] payload,
            [NotNull]
            string payloadType,
            [NotNull]
            int version)
        {
            PreCondition.AssertNotNull(payload, nameof(payload));
            PreCondition.AssertNotNull(payloadType, nameof(payloadType));
            PreCondition.AssertNotNull(version, nameof(version));
            // The array is kept by reference, so later changes to the caller's array show through
            // Payload.
            Payload = payload;
            PayloadType = payloadType;
            PayloadVersion = version;
        }
    }
}
