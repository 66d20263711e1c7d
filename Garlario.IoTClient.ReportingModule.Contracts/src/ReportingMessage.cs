/*
 * Describes one message to report: its identity, message and content type, priority and timestamp,
 * plus the payload fields unpacked from a ReportingPayload. The second constructor also copies
 * platform, serial number and size from an InstrumentInfo, and without it those stay null.
 * Equality and hashing use Id alone, and InstrumentId joins the three instrument fields into one
 * string.
 */
using System;
using Garlario.MAP.Common.Units.Guards;

namespace Garlario.IoTClient.ReportingModule.Contracts
{
    public class ReportingMessage
    {
        public ReportingMessage
        (
            [NotNull]
            Guid id,
            [NotNull]
            MessageType messageType,
            [NotNull]
            ContentType contentType,
            [NotNull]
            Priority priority,
            [NotNull]
            DateTimeOffset timestamp,
            [NotNull]
            ReportingPayload reportingPayload)
        {
            // Every argument is checked with PreCondition.AssertNotNull before any property is
            // set.
            PreCondition.AssertNotNull(id, nameof(id));
            PreCondition.AssertNotNull(messageType, nameof(messageType));
            PreCondition.AssertNotNull(contentType, nameof(contentType));
            PreCondition.AssertNotNull(priority, nameof(priority));
            PreCondition.AssertNotNull(timestamp, nameof(timestamp));
            PreCondition.AssertNotNull(reportingPayload, nameof(reportingPayload));

            Id = id;
            MessageType = messageType;
            ContentType = contentType;
            Priority = priority;
            Timestamp = timestamp;
            // The payload is flattened: the ReportingPayload object is not kept, only its three
            // values, and Payload is the same array reference.
            Payload = reportingPayload.Payload;
            PayloadType = reportingPayload.PayloadType;
            PayloadVersion = reportingPayload.PayloadVersion;
        }

        public ReportingMessage
        (
            [NotNull]
            Guid id,
            [NotNull]
            MessageType messageType,
            [NotNull]
            ContentType contentType,
            [NotNull]
            Priority priority,
            [NotNull]
            DateTimeOffset timestamp,
            [NotNull]
            ReportingPayload reportingPayload,
            [NotNull]
            InstrumentInfo instrumentInfo)
        {
            PreCondition.AssertNotNull(id, nameof(id));
            PreCondition.AssertNotNull(messageType, nameof(messageType));
            PreCondition.AssertNotNull(contentType, nameof(contentType));
            PreCondition.AssertNotNull(priority, nameof(priority));
            PreCondition.AssertNotNull(timestamp, nameof(timestamp));
            PreCondition.AssertNotNull(reportingPayload, nameof(reportingPayload));
            PreCondition.AssertNotNull(instrumentInfo, nameof(instrumentInfo));

            Id = id;
            MessageType = messageType;
            ContentType = contentType;
            Priority = priority;
            Timestamp = timestamp;
            Payload = reportingPayload.Payload;
            PayloadType = reportingPayload.PayloadType;
            PayloadVersion = reportingPayload.PayloadVersion;

            // Only this constructor sets the instrument fields, so messages built by the first
            // constructor have null Platform, SerialNumber and InstrumentSize.
            Platform = instrumentInfo.Platform;
            SerialNumber = instrumentInfo.SerialNumber;
            InstrumentSize = instrumentInfo.InstrumentSize;
        }

        /// <summary>
        /// Identifies the reporting message uniquely
        /// </summary>
        public Guid Id { get; }

        /// <summary>
        /// Metadata, used for scoping while storing messages in the database
        /// e.g.: ReportingData/ HardwareData/ SoftwareData/ SystemConfig/ QcData/ File/ PropertyUpdate/ RemoteUpdate
        /// </summary>
        public MessageType MessageType { get; }

        public ContentType ContentType { get; }

        public Priority Priority { get; }

        public DateTimeOffset Timestamp { get; }

        public string PayloadType { get; }

        public int PayloadVersion { get; }

        public byte[] Payload { get; }

        /// <summary>
        /// The hash comes from Id only, matching Equals, so sets and dictionaries treat messages
        /// with the same Id as one entry even when their payloads differ.
        /// </summary>
        public override int GetHashCode() => Id.GetHashCode();

        public override bool Equals(object obj)
        {
            // The exact-type check means an instance of a derived type never equals a plain
            // ReportingMessage, even when the Id is the same.
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            var other = (ReportingMessage)obj;
            return Id == other.Id;
        }

        public string Platform { get; }

        public string SerialNumber { get; }

        public int? InstrumentSize { get; }

        /// <summary>
        /// The format is Platform-SerialNumber.InstrumentSize, so platform X, serial 123 and size 2
        /// give X-123.2. When the instrument fields are unset, the nulls format as empty text and
        /// the result is "-.".
        /// </summary>
        public string InstrumentId => $"{Platform}-{SerialNumber}.{InstrumentSize}";
    }
}
