namespace Garlario.CID.API.Shared
{
    /// <summary>
    /// Describes different charge conditions of a pressure sensor.
    /// </summary>
    public enum ChargeCondition
    {
        /// <summary>
        /// Empty
        /// </summary>
        Empty = 0,
        /// <summary>
        /// Standard
        /// </summary>
        Standard = 1,
        /// <summary>
        /// Maximum
        /// </summary>
        Maximum = 2,
        /// <summary>
        /// Detection
        /// </summary>
        Detection = 3,
    }
}
