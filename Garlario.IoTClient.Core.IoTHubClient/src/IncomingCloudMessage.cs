/*
 * Holds the fields of a message received from the cloud: identity, type, content type, priority,
 * timestamp, a versioned payload of any type, and optional instrument details.
 */
using System;
using Garlario.IoTClient.ReportingModule.Contracts;

namespace Garlario.IoTClient.Core.IoTHubClient;

internal class IncomingCloudMessage
{
    public Guid Id { get; set; }

    /// <summary>
    /// The null! initializer lets this non-nullable property compile without a value. It stays null
    /// until something assigns it.
    /// </summary>
    public string MessageType { get; set; } = null!;

    public ContentType ContentType { get; set; }

    public Priority Priority { get; set; }

    public DateTimeOffset Timestamp { get; set; }

    public string PayloadType { get; set; } = null!;

    public int PayloadVersion { get; set; }

    public object Payload { get; set; } = null!;

    public string? Platform { get; set; }

    public string? SerialNumber { get; set; }

    public int? InstrumentSize { get; set; }

    public string? InstrumentId { get; set; }
}
