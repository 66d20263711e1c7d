namespace Garlario.CID.API.Shared.AxisDiagnostic
{
    /// <summary>
    /// Movement info encapsulating number of movements and distance of the movements.
    /// </summary>
    public interface IMovementInfo
    {
        /// <summary>
        /// Gets total cycles recorded
        /// </summary>
        uint Cycles { get; }

        /// <summary>
        /// Gets total distance recorded
        /// </summary>
        ulong Distance { get; }

        /// <summary>
        /// Gets the measurement <see cref="Unit" /> of the recorded <see cref="Distance" />.
        /// </summary>
        Unit Unit { get; }
    }
}
