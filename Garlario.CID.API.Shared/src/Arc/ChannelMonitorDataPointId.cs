namespace Garlario.CID.API.Shared.Arc
{
    /// <summary>
    /// List of defined data points.
    /// </summary>
    public enum ChannelMonitorDataPointId
    {
        /// <summary>
        /// Flow data point indicating the beginning of a segment
        /// </summary>
        StartOfSegment = 0x1,
        /// <summary>
        /// Flow data point indicating a local flow maximum
        /// </summary>
        FlowPeak,
        /// <summary>
        /// Tip data point indicating a local pressure maximum
        /// </summary>
        TipPeak,
        /// <summary>
        /// Flow data point indicating the end of a segment
        /// </summary>
        EndOfSegment
    }
}
