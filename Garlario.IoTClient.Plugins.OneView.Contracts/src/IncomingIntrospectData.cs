/*
 * Immutable holder for one incoming record: the constructor stores an id, timestamp, version
 * number, type name and untyped payload in get-only properties, without checking or converting
 * them.
 */
using System;
namespace Garlario.IoTClient.Plugins.OneView.Contracts;

public class IncomingIntrospectData
{
    public IncomingIntrospectData(
        Guid id,
        DateTimeOffset timestamp,
        int payloadVersion,
        string payloadType,
        object payload)
    {
        this.Id = id;
        this.Timestamp = timestamp;
        this.PayloadVersion = payloadVersion;
        this.PayloadType = payloadType;
        // Null strings or payloads are kept as given.
        this.Payload = payload;
    }
        
    public Guid Id { get; }
    public DateTimeOffset Timestamp { get; } 
    public int PayloadVersion { get; }
    public string PayloadType { get; }
    /// <summary>
    /// Typed as object, so readers must cast it themselves.
    /// </summary>
    public object Payload { get; }
}
