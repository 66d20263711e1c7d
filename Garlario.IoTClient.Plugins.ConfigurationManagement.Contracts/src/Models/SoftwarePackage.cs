/*
 * Mutable description of an installed package; every string property starts as "Unknown" except
 * InstallationDate, which starts empty, and Modules nests further packages as a tree.
 */
using System.Collections.Generic;

namespace Garlario.IoTClient.Plugins.ConfigurationManagement.Contracts.Models
{
    public class SoftwarePackage
    {
        /// <summary>
        /// Holds the same text as RegistryStringConstants.DefaultPlaceholder, as a separate private
        /// constant.
        /// </summary>
        private const  string DefaultPlaceholder = "Unknown";

        public string Name { get; set; } = DefaultPlaceholder;

        public string Version { get; set; } = DefaultPlaceholder;

        public string PackageName { get; set; } = DefaultPlaceholder;

        public string InstallationPath { get; set; } = DefaultPlaceholder;

        public string InstallationDate { get; set; } = string.Empty;

        public string ProductCode { get; set; } = DefaultPlaceholder;

        public string UpgradeCode { get; set; } = DefaultPlaceholder;

        public SoftwarePackage()
        {
            Modules = new List<SoftwarePackage>();
        }

        /// <summary>
        /// Created once in the constructor and never replaced; callers add child packages through
        /// the list itself.
        /// </summary>
        public IList<SoftwarePackage> Modules { get; }
    }
}
