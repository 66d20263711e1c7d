namespace Garlario.CID.API.Shared.Arc
{
    /// <summary>
    /// Valve status recorded in the pressure log.
    /// </summary>
    public enum PressureLogValveStatus
    {
        /// <summary>
        /// Power level the valve had at a given pressure log sample, from off up to boost.
        /// </summary>
        Off = 0,
        Hold = 1,
        HigherHold = 2,
        Boost = 3
    }
}
