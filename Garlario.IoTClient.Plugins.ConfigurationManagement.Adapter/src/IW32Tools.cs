namespace Garlario.IoTClient.Plugins.ConfigurationManagement.Adapter
{
    /// <summary>
    /// Interface for collection of some Win32 services.
    /// </summary>
    public interface IW32Tools
    {
        /// <summary>
        /// Gets the value of known section key.
        /// </summary>
        /// <param name="section">The section.</param>
        /// <param name="entry">The entry.</param>
        /// <param name="def">Default Value</param>
        /// <param name="filename">The filename.</param>
        /// <returns>String can contain the following special chars to recognize linefeeds etc.</returns>
        string GetString(
            string section,
            string entry,
            string def,
            string filename);
    }
}
