namespace Garlario.IoTClient.Plugins.ConfigurationManagement.Adapter.QcData
{
    using Garlario.IoTClient.Plugins.ConfigurationManagement.Contracts;

    /// <summary>
    /// Holds the paths for photo archive.
    /// </summary>
    public class QcDataPaths : IQcDataPaths
    {
        /// <summary>
        /// Gets or sets the source Path where the files are located in.
        /// </summary>
        public string[]? SourcePaths { get; set; }

        /// <summary>
        /// Gets or sets the archive path, where the files are moved after successful sent.
        /// </summary>
        public string? ArchivePath { get; set; }
    }
}
