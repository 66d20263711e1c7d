/*
 * Get-only data types for a message sent to the cloud. A CloudMessage carries an id, a message
 * type, a send time, a version and an instrument id, plus a list of PayloadWrapper entries. Each
 * PayloadWrapper holds raw bytes tagged with its own id, type, version and creation time.
 */
using Garlario.MAP.Common.Units.Guards;

namespace Garlario.IoTClient.Core.Contracts.Cloud;

public class CloudMessage
{
    public CloudMessage(
        [NotNull] Guid id,
        [NotNull] string messageType,
        [NotNull] DateTimeOffset sendTime,
        [NotNull] int version,
        [NotNull] IList<PayloadWrapper> payload,
        [NotNull] string instrumentId)
    {
        // Every argument goes to PreCondition.AssertNotNull before any property is assigned.
        PreCondition.AssertNotNull(id, nameof(id));
        PreCondition.AssertNotNull(messageType, nameof(messageType));
        PreCondition.AssertNotNull(sendTime, nameof(sendTime));
        PreCondition.AssertNotNull(version, nameof(version));
        PreCondition.AssertNotNull(payload, nameof(payload));
        PreCondition.AssertNotNull(instrumentId, nameof(instrumentId));

        Id = id;
        MessageType = messageType;
        SendTime = sendTime;
        Version = version;
        // The list is kept by reference, so changes the caller makes to it later also show in
        // Payload.
        Payload = payload;
        InstrumentId = instrumentId;
    }

    public Guid Id { get; }

    public string MessageType { get; }

    public DateTimeOffset SendTime { get; }

    public int Version { get; }

    public IList<PayloadWrapper> Payload { get; }

    public string InstrumentId { get; }
}

public class PayloadWrapper
{
    /// <summary>
    /// Unlike CloudMessage, this constructor checks no argument, and the byte array is kept by
    /// reference rather than copied.
    /// </summary>
    public PayloadWrapper(Guid id, byte[] payload, string payloadType, int payloadVersion, DateTimeOffset creationTime)
    {
        Id = id;
        Payload = payload;
        PayloadType = payloadType;
        PayloadVersion = payloadVersion;
        CreationTime = creationTime;
    }

    public Guid Id { get; }

    public byte[] Payload { get; }

    public string PayloadType { get; }

    public int PayloadVersion { get; }
    
    public DateTimeOffset CreationTime { get; }
}
