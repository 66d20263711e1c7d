/*
 * Maps a reporting message to a storable row, keeping the timestamp as two longs, the clock ticks
 * and the UTC offset ticks, which Timestamp splits and rejoins.
 */
using Garlario.IoTClient.ReportingModule.Contracts;

namespace Garlario.IoTClient.ReportingModuleBase;

public class ReportingMessageEntity
{
    public Guid Id { get; set; }

    public MessageType MessageType { get; set; }

    public ContentType ContentType { get; set; }

    public Priority Priority { get; set; }

    public long TimestampDateTimeAsTicks { get; set; }

    public long TimestampOffsetAsTicks { get; set; }

    /// <summary>
    /// Rebuilding from both parts keeps the original offset; for example an offset of +02:00 is
    /// stored as 72,000,000,000 ticks and restored as two hours.
    /// </summary>
    public DateTimeOffset Timestamp
    {
        get
        {
            var offset = TimeSpan.FromTicks(TimestampOffsetAsTicks);
            return new DateTimeOffset(TimestampDateTimeAsTicks, offset);
        }
        set
        {
            TimestampDateTimeAsTicks = value.DateTime.Ticks;
            TimestampOffsetAsTicks = value.Offset.Ticks;
        }
    }

    public int PayloadVersion { get; set; }

    public byte[]? Payload { get; set; }

    public string PayloadType { get; set; } = string.Empty;

    public string Hash { get; set; } = string.Empty;
}
