namespace Garlario.CID.API.Shared.AxisDiagnostic
{
    /// <summary>
    /// Switch diagnostic interface
    /// </summary>
    public interface ISwitchDiagnostic : IDiagnostic
    {
        /// <summary>
        /// Get switch cycles
        /// </summary>
        /// <value> Switch Cycles </value>
        uint Cycles { get; }

        /// <summary>
        /// Gets switch diagnostic object containing information about cycles and duration of the clicks on the switch
        /// </summary>
        ISwitchInfo Switch { get; set; }

        /// <summary>
        /// resets switch cycles and duration info.
        /// </summary>
        void Reset();
    }
}
