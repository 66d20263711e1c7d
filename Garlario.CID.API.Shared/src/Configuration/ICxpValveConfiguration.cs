namespace Garlario.CID.API.Shared.Configuration
{
    /// <summary>
    /// Configuration interface of a CXP valve.
    /// </summary>
    public interface ICxpValveConfiguration : IMappedConfiguration
    {
        /// <summary>
        /// Number of motor steps for the valve tip position.
        /// </summary>
        int TipPosition { get; set; }
        /// <summary>
        /// Number of motor steps for the valve system position.
        /// </summary>
        int SystemPosition { get; set; }
        /// <summary>
        /// Number of motor steps for the valve bypass position.
        /// </summary>
        int BypassPosition { get; set; }       
    }
}
