namespace Garlario.IoTClient.Plugins.ConfigurationManagement.Adapter
{
    /// <summary>
    /// Contract to be able to overwrite values in the Module.ini with some internal values.
    /// </summary>
    public interface IModuleIniFiller
    {
        /// <summary>
        /// Fills the ini with the input information.
        /// </summary>
        /// <param name="exeFile">Name of the module Exe.</param>
        /// <param name="iniPath">The path to the INI file.</param>
        /// <returns>Returns the new INI path.</returns>
        string FillModuleIni(string exeFile, string iniPath);
    }
}
