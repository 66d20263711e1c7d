/*
 * Immutable message carrying a Guid id, a timestamp and a raw byte payload, labelled with a type
 * name and an integer version. All five values are set once in the constructor and exposed through
 * read-only properties.
 */
using System;
using Garlario.MAP.Common.Units.Guards;

namespace Garlario.IoTClient.OneViewModule.Contracts
{
    public class IntrospectData
    {
        /// <summary>
        /// Every argument goes through PreCondition.AssertNotNull before any property is assigned.
        /// </summary>
        public IntrospectData(
            [NotNull] Guid id,
            [NotNull] DateTimeOffset timestamp,
            [NotNull] int payloadVersion,
            [NotNull] string payloadType,
            [NotNull] byte[] payload)
        {
            PreCondition.AssertNotNull(id, nameof(id));
            PreCondition.AssertNotNull(timestamp, nameof(timestamp));
            PreCondition.AssertNotNull(payloadVersion, nameof(payloadVersion));
            PreCondition.AssertNotNull(payloadType, nameof(payloadType));
            PreCondition.AssertNotNull(payload, nameof(payload));
            Id = id;
            Timestamp = timestamp;
            PayloadVersion = payloadVersion;
            PayloadType = payloadType;
            // The array is stored as given, not copied, so later changes by the caller show
            // through Payload.
            Payload = payload;
        }

        public Guid Id { get; }

        public DateTimeOffset Timestamp { get; }

        public int PayloadVersion { get; }

        public string PayloadType { get; }

        public byte[] Payload { get; }
    }
}
