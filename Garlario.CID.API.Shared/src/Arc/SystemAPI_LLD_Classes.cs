using System.Collections.Generic;

namespace Garlario.CID.API.Shared.Arc
{
    #pragma warning disable SA1600 // -> Warning for missing code comments starting from the next line

    /// <summary>
    /// The overall header of the data buffer of a liquid class profile flow monitoring.
    /// </summary>
    public class ChannelMonitorProfileHeader
    {
        /// <summary>
        /// initializes a new instance of the <see cref="ChannelMonitorProfileHeader" /> class.
        /// </summary>
        /// <param name="numberOfSegments">The number of segments.</param>
        /// <param name="overaspirationFlags">The overaspiration flags.</param>
        public ChannelMonitorProfileHeader(int numberOfSegments, string overaspirationFlags)
        {
            // Stored as given; a negative count or a flag string of a different length is not
            // rejected here.
            this.NumberOfSegments = numberOfSegments;
            // One character per segment, so its length is expected to match NumberOfSegments,
            // though nothing here checks that.
            this.OveraspirationFlags = overaspirationFlags;
        }

        public int NumberOfSegments { get; }

        /// <summary>
        /// Gets the overaspiration flags.
        /// One character ('0' or 1') for each segment indicating whether the individual segment was overaspirated.
        /// </summary>
        public string OveraspirationFlags { get; }

        /// <summary>
        /// Used for logging. The flag string is printed unchanged, so three segments with the
        /// middle one overaspirated print as "010".
        /// </summary>
        public override string ToString()
        {
            return $"[{nameof(this.NumberOfSegments)}={this.NumberOfSegments}, {nameof(this.OveraspirationFlags)}={this.OveraspirationFlags}]";
        }
    }

    /// <summary>
    /// header of one segment in the data buffer of a liquid class profile flow monitoring.
    /// </summary>
    public class ChannelMonitorSegmentHeader
    {
        /// <summary>
        /// initializes a new instance of the <see cref="ChannelMonitorSegmentHeader" /> class.
        /// </summary>
        /// <param name="segment">The segment.</param>
        /// <param name="valveFlags">The valve flags.</param>
        /// <param name="flowStart">The flow start.</param>
        public ChannelMonitorSegmentHeader(int segment, ChannelMonitorValveFlags valveFlags, int flowStart)
        {
            // The index is zero-based, as the property documentation states.
            this.Segment = segment;
            this.ValveFlags = valveFlags;
            this.FlowStart = flowStart;
        }

        /// <summary>
        /// Gets the zero-based segment index.
        /// </summary>
        public int Segment { get; }

        public ChannelMonitorValveFlags ValveFlags { get; }

        /// <summary>
        /// Stored as given, with no range check.
        /// </summary>
        public int FlowStart { get; }

        public override string ToString()
        {
            // Used for logging. ValveFlags prints through the enum's own ToString, so a flags
            // value combining several bits prints as a comma-separated list of names.
            return $"[{nameof(this.Segment)}={this.Segment}, {nameof(this.ValveFlags)}={this.ValveFlags}, {nameof(this.FlowStart)}={this.FlowStart}]";
        }
    }

    /// <summary>
    /// Groups the profile header, one header per segment, and the data points of one monitoring
    /// run. All three are kept by reference.
    /// </summary>
    public class ChannelMonitorData
    {
        /// <summary>
        /// None of the arguments is checked for null. A null list makes ToString throw, because
        /// string.Join rejects a null sequence.
        /// </summary>
        public ChannelMonitorData(ChannelMonitorProfileHeader profileHeader, IReadOnlyList<ChannelMonitorSegmentHeader> segmentHeaders, IReadOnlyList<ChannelMonitorDataPoint> dataPoints)
        {
            this.ProfileHeader = profileHeader;
            this.SegmentHeaders = segmentHeaders;
            this.DataPoints = dataPoints;
        }

        public ChannelMonitorProfileHeader ProfileHeader { get; }

        public IReadOnlyList<ChannelMonitorSegmentHeader> SegmentHeaders { get; }

        public IReadOnlyList<ChannelMonitorDataPoint> DataPoints { get; }

        /// <summary>
        /// Formats every segment header and every data point in full, so the string grows linearly
        /// with the number of samples in the buffer.
        /// </summary>
        public override string ToString()
        {
            return $"[{nameof(this.ProfileHeader)}={this.ProfileHeader}, {nameof(this.SegmentHeaders)}=[{string.Join<ChannelMonitorSegmentHeader>(", ", this.SegmentHeaders)}], {nameof(this.DataPoints)}=[{string.Join<ChannelMonitorDataPoint>(", ", this.DataPoints)}]]";
        }
    }

    /// <summary>
    /// A data point of a liquid class profile flow monitoring.
    /// </summary>
    public class ChannelMonitorDataPoint
    {
        /// <summary>
        /// Segment is meant to refer to a ChannelMonitorSegmentHeader.Segment value. Time is
        /// unsigned, so a negative time cannot be represented.
        /// </summary>
        public ChannelMonitorDataPoint(int segment, ChannelMonitorDataPointId dataPoint, uint time, double flow, double tip)
        {
            this.Segment = segment;
            this.DataPoint = dataPoint;
            this.Time = time;
            this.Flow = flow;
            this.Tip = tip;
        }

        public int Segment { get; }

        public ChannelMonitorDataPointId DataPoint { get; }

        public uint Time { get; }

        public double Flow { get; }

        public double Tip { get; }

        public override string ToString()
        {
            // Flow and Tip are printed with the current culture's default double formatting,
            // unlike ChannelSensorReading, which rounds them.
            return $"[{nameof(this.Segment)}={this.Segment}, {nameof(this.DataPoint)}={this.DataPoint}, {nameof(this.Time)}={this.Time}, {nameof(this.Flow)}={this.Flow}, {nameof(this.Tip)}={this.Tip}]";
        }
    }

    /// <summary>
    /// Sensor reading containing flow pressure and tip pressure measurement of same arc channel.
    /// </summary>
    public class ChannelSensorReading
    {
        /// <summary>
        /// The parameter order is tip then flow. Swapping the two arguments silently exchanges the
        /// readings, because both are doubles.
        /// </summary>
        public ChannelSensorReading(double tip, double flow)
        {
            this.Tip = tip;
            this.Flow = flow;
        }

        public double Tip { get; }

        public double Flow { get; }

        /// <inheritdoc />
        public override string ToString()
        {
            // Both values are rounded to two decimals for display, so 1.005 may print as "1.00" or
            // "1.01" depending on the binary value. The stored values are not changed.
            return $"Tip {this.Tip:F2}, Flow {this.Flow:F2}";
        }
    }

    /// <summary>
    /// Represents a ARC pressure log entry from the pipetting service.
    /// </summary>
    public class PressureLogEntry
    {
        /// <summary>
        /// The parameter order (flowPressure before tipPressure) differs from the order of the
        /// assignments below. Callers must pass arguments by this signature, because all the
        /// pressure and time values are doubles and a swap compiles silently.
        /// </summary>
        public PressureLogEntry(
            int hwChannelIndex,
            double timeRelativeToStartMs,
            double flowPressure,
            double tipPressure,
            double timeRelativeToPreviousEntryTicks,
            PressureLogValveStatus aspirateValveStatus,
            PressureLogValveStatus dispenseValveStatus,
            PressureLogValveStatus ventilateValveStatus)
        {
            this.HwChannelIndex = hwChannelIndex;
            // The two time values use different units: milliseconds from the start, and ticks
            // since the previous entry.
            this.TimeRelativeToStartMs = timeRelativeToStartMs;
            this.TipPressure = tipPressure;
            this.FlowPressure = flowPressure;
            this.TimeRelativeToPreviousEntryTicks = timeRelativeToPreviousEntryTicks;
            this.AspirateValveStatus = aspirateValveStatus;
            this.DispenseValveStatus = dispenseValveStatus;
            this.VentilateValveStatus = ventilateValveStatus;
        }

        public int HwChannelIndex { get; }

        public double TipPressure { get; }

        public double FlowPressure { get; }

        public double TimeRelativeToPreviousEntryTicks { get; }

        public double TimeRelativeToStartMs { get; }

        public PressureLogValveStatus AspirateValveStatus { get; }

        public PressureLogValveStatus DispenseValveStatus { get; }

        public PressureLogValveStatus VentilateValveStatus { get; }
    }

#pragma warning restore SA1600
}
