namespace Garlario.IoTClient.Plugins.ConfigurationDataUploader.HelperForSoftwareSender
{
    public static class RegistryStringConstants
    {
        /// <summary>
        /// Registry key for list of installed software
        /// </summary>
        public static string RegKeyMicrosoftWindowsCurrentVersionUninstall { get; } = "Microsoft\\Windows\\CurrentVersion\\Uninstall";

        /// <summary>
        /// Name for Garlario HKLM registry
        /// </summary>
        public static string Garlario { get; } = "Garlario";

        /// <summary>
        /// Registry key for list of installed 32-bit software in 64-bit OS
        /// </summary>
        public static string RegKeyWow6432NodeMicrosoftWindowsCurrentVersionUninstall { get; } = "WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall";

        /// <summary>
        /// Registry for upgrade code root key
        /// </summary>
        public static string UpgradeCodeRegistryKey { get; } = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Installer\\UpgradeCodes";

        /// <summary>
        /// Installation name for bundle installations
        /// </summary>
        public static string IotClientBundle { get; } = "IoT Client Bundle";

        /// <summary>
        /// Installation name for IoT Client
        /// </summary>
        public static string IoTClient { get; } = "IoT Client";

        /// <summary>
        /// Key for software version number
        /// </summary>
        public static string DisplayVersion { get; } = "DisplayVersion";

        /// <summary>
        /// Key for installed path
        /// </summary>
        public static string InstallLocation { get; } = "InstallLocation";

        /// <summary>
        /// Key for installation date
        /// </summary>
        public static string InstallDate { get; } = "InstallDate";

        /// <summary>
        /// Key for installed product name
        /// </summary>
        public static string DisplayName { get; } = "DisplayName";

        /// <summary>
        ///Key for Publisher
        /// </summary>
        public static string RegKeyPublisher { get; } = "Publisher";

        /// <summary>
        /// Key for driver version
        /// </summary>
        public static string Version { get; } = "Version";

        /// <summary>
        /// Key for name
        /// </summary>
        public static string Name { get; } = "Name";

        /// <summary>
        /// Key for path of software
        /// </summary>
        public static string Software { get; } = "Software";

        /// <summary>
        /// Keyword for Preinstaller
        /// </summary>
        public static string Preinstaller { get; } = " Preinstaller";

        public static string DefaultPlaceholder { get; } = "Unknown";
    }
}
