namespace Garlario.IoTClient.Plugins.RemoteUpdate.Services.Domain
{
    /// <summary>
    /// The update package the cloud announces (payload of its RemoteUpdate message) and its state on this client.
    /// </summary>
    public class RemoteUpdatePackage
    {
        public RemoteUpdatePackage(string id, RemoteUpdateStatus status)
        {
            Id = id;
            Status = status;
        }

        public string Id { get; }

        public string? Name { get; set; }

        public string? Version { get; set; }

        public RemoteUpdateStatus Status { get; set; }

        /// <summary>
        /// Where the package is downloaded from, relative to the package server address (setting RemoteUpdate:PackageServerUri).
        /// </summary>
        public string? Uri { get; set; }

        public string? ProductCode { get; set; }

        public string? UpgradeCode { get; set; }

        /// <summary>
        /// The downloaded MSI file.
        /// </summary>
        public string? FilePath { get; set; }
    }
}
