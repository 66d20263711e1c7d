/*
 * Shared string table for registry key paths, value names and labels; each member is an
 * expression-bodied property, so it returns the same literal on every read.
 */
namespace Garlario.IoTClient.Plugins.ConfigurationManagement.Contracts
{
    public static class RegistryStringConstants
    {
        /// <summary>
        /// Relative path that names no hive, so callers must open it beneath a base key.
        /// </summary>
        public static string RegKeyMicrosoftWindowsCurrentVersionUninstall => "Microsoft\\Windows\\CurrentVersion\\Uninstall";

        public static string Garlario => "Garlario";

        /// <summary>
        /// On 64-bit Windows this is the 32-bit registry view of the same Uninstall key.
        /// </summary>
        public static string RegKeyWow6432NodeMicrosoftWindowsCurrentVersionUninstall =>
            "WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall";

        /// <summary>
        /// Unlike the two Uninstall paths, this one starts at SOFTWARE, so it is opened directly
        /// from a hive root.
        /// </summary>
        public static string UpgradeCodeRegistryKey =>
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UpgradeCodes";

        public static string IotClientBundle => "IoT Client Bundle";

        public static string IoTClient => "IoT Client";

        public static string DisplayVersion => "DisplayVersion";

        public static string InstallLocation => "InstallLocation";

        public static string InstallDate => "InstallDate";

        public static string DisplayName => "DisplayName";

        public static string RegKeyPublisher => "Publisher";

        public static string Version => "Version";

        public static string Name => "Name";

        public static string Software => "Software";

        /// <summary>
        /// The leading space is part of the literal; trimming it changes any text built from it.
        /// </summary>
        public static string Preinstaller => " Preinstaller";

        public static string DefaultPlaceholder => "Unknown";
    }
}
