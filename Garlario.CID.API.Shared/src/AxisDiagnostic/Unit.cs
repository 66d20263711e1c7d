namespace Garlario.CID.API.Shared.AxisDiagnostic
{
    /// <summary>
    /// Represents the measurement units 
    /// </summary>
    public enum Unit
    {
        /// <summary>
        /// millimeter
        /// </summary>
        mm = 0,

        /// <summary>
        /// degree
        /// </summary>
        deg = 1
    }
}
