/*
 * Describes one installed package as a mutable object; every string starts as "Unknown" except
 * InstallationDate, which starts empty, and Modules is created empty in the constructor with no
 * setter, so callers fill that list in place.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Garlario.IoTClient.Plugins.ConfigurationDataUploader.DTO;
[ExcludeFromCodeCoverage]
public class SoftwarePackage
{
    private const string DefaultPlaceholder = "Unknown";

    public SoftwarePackage()
    {
        Modules = new List<SoftwarePackage>();
    }

    public string Name { get; set; } = DefaultPlaceholder;
    public string Version { get; set; } = DefaultPlaceholder;
    public string PackageName { get; set; } = DefaultPlaceholder;
    public string InstallationPath { get; set; } = DefaultPlaceholder;
    public string InstallationDate { get; set; } = string.Empty;
    public string ProductCode { get; set; } = DefaultPlaceholder;
    public string UpgradeCode { get; set; } = DefaultPlaceholder;
    public IList<SoftwarePackage> Modules { get; }
}
