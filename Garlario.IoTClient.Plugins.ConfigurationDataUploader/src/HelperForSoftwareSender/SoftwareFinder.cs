/*
 * Collects installed packages of one publisher from the local machine's Uninstall registry keys,
 * the native key first and then the Wow6432Node key, skipping entries whose Name and Version are
 * already listed. Each subkey goes through GetProgramInfo, which drops other publishers, builds a
 * package from display values plus a product code taken from the key name, and turns an integer
 * install date into round-trip UTC text. The finished list is handed to the driver manager, and a
 * filtered copy without placeholder-named packages is returned.
 */
using Garlario.IoTClient.Common.Services.Registry;
using Garlario.IoTClient.Plugins.ConfigurationDataUploader.Contracts;

namespace Garlario.IoTClient.Plugins.ConfigurationDataUploader.HelperForSoftwareSender;

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using DTO;
using MAP.Contracts.Services.Logging;

[ExcludeFromCodeCoverage]
public class SoftwareFinder : ISoftwareFinder
{
    private readonly IDriverManager _driverManager;
    private readonly IRegistryHelper _registryHelper;
    private readonly IRegistryService _registryService;
    private readonly ILoggingChannel _loggingChannel;

    public SoftwareFinder(
        ILoggingChannelFactory loggingChannelFactory, 
        IDriverManager driverManager, 
        IRegistryHelper registryHelper, 
        IRegistryService registryService)
    {
        _loggingChannel = loggingChannelFactory.CreateChannel(typeof(SoftwareFinder));
        _driverManager = driverManager;
        _registryHelper = registryHelper;
        _registryService = registryService;
    }

    /// <summary>
    /// Both Uninstall keys are read inside one using block over the Software key; the driver
    /// manager receives the list before filtering, so it also sees packages whose Name is the
    /// placeholder.
    /// </summary>
    public ICollection<SoftwarePackage> Get(PlatformTypes platform)
    {
        var softwarePackages = new List<SoftwarePackage>();

        using (var software = _registryService.LocalMachine()
                   .OpenSubKey(RegistryStringConstants.Software))
        {
            using (var registryKey = software.OpenSubKey(RegistryStringConstants.RegKeyMicrosoftWindowsCurrentVersionUninstall))
            {
                if (registryKey.Name != null)
                {
                    // Native-key entries are added as returned, since
                    // AddPublisherSpecificProgramInfos already removed duplicates within that key.
                    softwarePackages.AddRange(GetPublisherSpecificProgramInfos(registryKey, RegistryStringConstants.Garlario));
                }
            }

            using (var registryKey = software.OpenSubKey(RegistryStringConstants.RegKeyWow6432NodeMicrosoftWindowsCurrentVersionUninstall))
            {
                // When the 32-bit view key has no name, the native results are finished here with
                // the same driver and filter steps as the normal path.
                if (registryKey.Name == null)
                {
                    _driverManager.FindAndAttachDrivers(softwarePackages, platform);

                    return softwarePackages.Where(x => x.Name != RegistryStringConstants.DefaultPlaceholder).ToList();
                }

                // Wow6432Node entries are added only when no listed package has the same Name and
                // Version, so a program registered in both views appears once, with its native-key
                // data.
                foreach (var newProgram in GetPublisherSpecificProgramInfos(registryKey, RegistryStringConstants.Garlario))
                {
                    if (!CheckSoftwareAlreadyExist(softwarePackages, newProgram))
                    {
                        softwarePackages.Add(newProgram);
                    }
                }
            }
        }

        _driverManager.FindAndAttachDrivers(softwarePackages, platform);

        return softwarePackages.Where(x => x.Name != RegistryStringConstants.DefaultPlaceholder).ToList();
    }

    /// <summary>
    /// Matching is exact and case-sensitive on Name and Version only; product codes are not
    /// compared, so different products sharing both values collapse into the first one seen.
    /// </summary>
    private static bool CheckSoftwareAlreadyExist(IEnumerable<SoftwarePackage> softwarePackages, SoftwarePackage softwarePackage) =>
        softwarePackages.Any(s => s.Name == softwarePackage.Name && s.Version == softwarePackage.Version);

    private IEnumerable<SoftwarePackage> GetPublisherSpecificProgramInfos(IRegistryKey registryKey, string publisher)
    {
        var subKeyNames = registryKey.GetSubKeyNames();
        // A null subkey array yields an empty list rather than an exception.
        return subKeyNames != null ? AddPublisherSpecificProgramInfos(registryKey, publisher, subKeyNames) : new List<SoftwarePackage>();
    }

    private List<SoftwarePackage> AddPublisherSpecificProgramInfos(IRegistryKey registryKey, string publisher, string[] subKeyNames)
    {
        var programs = new List<SoftwarePackage>();

        foreach (var subKeyName in subKeyNames)
        {
            using (var subKey = registryKey.OpenSubKey(subKeyName))
            {
                // Subkeys whose opened key has no name are skipped without building a package.
                if (subKey.Name == null)
                {
                    continue;
                }

                var newProgram = GetProgramInfo(publisher, subKey);
                // Null means another publisher or no derivable product code; among duplicates by
                // Name and Version, the first subkey enumerated wins.
                if (newProgram == null || CheckSoftwareAlreadyExist(programs, newProgram))
                {
                    continue;
                }

                programs.Add(newProgram);
            }
        }

        return programs;
    }

    /// <summary>
    /// Returns null for other publishers or when no product code exists; otherwise the package,
    /// with InstallationDate set only when the registry date is positive.
    /// </summary>
    private SoftwarePackage GetProgramInfo(string publisher, IRegistryKey registryKey)
    {
        if (IsFromOtherPublisher(publisher, registryKey))
        {
            return null;
        }

        var installDate = ExtractInstallDate(registryKey);
        var softwarePackage = CreateSoftwarePackage(registryKey);
        if (installDate > 0 && softwarePackage != null)
        {
            // The digits are read as four for year, two for month and two for day, so the value
            // needs at least eight digits or Substring throws, and an out-of-range month or day
            // makes DateTime throw.
            var intDate = installDate.ToString(CultureInfo.InvariantCulture);
            var instalationDate = new DateTime(
                int.Parse(intDate.Substring(0, 4), CultureInfo.InvariantCulture),
                int.Parse(intDate.Substring(4, 2), CultureInfo.InvariantCulture),
                int.Parse(intDate.Substring(6, 2), CultureInfo.InvariantCulture),
                0,
                0,
                0,
                0,
                DateTimeKind.Utc);
            // The "o" format with Utc kind gives midnight text ending in Z.
            softwarePackage.InstallationDate = instalationDate.ToString("o", CultureInfo.InvariantCulture);
            return softwarePackage;
        }

        // Only a missing package is logged; a package with a zero or negative date is returned
        // with InstallationDate left empty.
        if (softwarePackage == null)
        {
            _loggingChannel.Log(() => $"Cannot upload installed software information to cloud", Severity.Warning);
        }

        return softwarePackage;
    }

    /// <summary>
    /// Returns 0 when the value is missing or its text does not parse as an int, which
    /// GetProgramInfo treats as no date.
    /// </summary>
    private static int ExtractInstallDate(IRegistryKey registryKey)
    {
        var installDate = 0;
        var installDateValue = registryKey.GetValue(RegistryStringConstants.InstallDate);
        if (installDateValue == null)
        {
            {
                return installDate;
            }
        }

        if (int.TryParse(installDateValue.ToString(), out var result))
        {
            installDate = result;
        }

        return installDate;
    }

    /// <summary>
    /// The product code decides the result: without one, null is returned and the display values
    /// are discarded; with one, the helper's Guid, when present, becomes UpgradeCode as text.
    /// </summary>
    private SoftwarePackage CreateSoftwarePackage(IRegistryKey registryKey)
    {
        var name = registryKey.GetValue(RegistryStringConstants.DisplayName)?.ToString();
        var version = registryKey.GetValue(RegistryStringConstants.DisplayVersion)?.ToString();
        var installLocation = registryKey.GetValue(RegistryStringConstants.InstallLocation)?.ToString();
        var productCode = CreateProductCode(registryKey);

        if (!string.IsNullOrWhiteSpace(productCode))
        {
            var upgradeCode = _registryHelper.GetUpgradeCode(registryKey, productCode)?.ToString();

            return CreateSoftwarePackageInstance(name, version, installLocation, productCode, upgradeCode);
        }

        return null;
    }

    /// <summary>
    /// Blank or whitespace inputs become the placeholder; PackageName copies the display name, so
    /// both always hold the same value.
    /// </summary>
    private static SoftwarePackage CreateSoftwarePackageInstance(string name, string version, string installLocation, string productCode, string upgradeCode) =>
        new()
        {
            Name = string.IsNullOrWhiteSpace(name) ? RegistryStringConstants.DefaultPlaceholder : name,
            Version = string.IsNullOrWhiteSpace(version) ? RegistryStringConstants.DefaultPlaceholder : version,
            PackageName = string.IsNullOrWhiteSpace(name) ? RegistryStringConstants.DefaultPlaceholder : name,
            InstallationPath = string.IsNullOrWhiteSpace(installLocation) ? RegistryStringConstants.DefaultPlaceholder : installLocation,
            ProductCode = string.IsNullOrWhiteSpace(productCode) ? RegistryStringConstants.DefaultPlaceholder : productCode,
            UpgradeCode = string.IsNullOrWhiteSpace(upgradeCode) ? RegistryStringConstants.DefaultPlaceholder : upgradeCode
        };

    /// <summary>
    /// Takes the last segment of the key's full name, split on the platform directory separator,
    /// and strips braces; on Windows that separator is a backslash, so a key ending in {ABC-123}
    /// gives ABC-123.
    /// </summary>
    private static string CreateProductCode(IRegistryKey registryKey)
    {
        if (string.IsNullOrWhiteSpace(registryKey.Name))
        {
            return string.Empty;
        }

        var path = registryKey.Name.Split(Path.DirectorySeparatorChar);

        return path[path.Length - 1].Replace("{", string.Empty, StringComparison.InvariantCulture).Replace("}", string.Empty, StringComparison.InvariantCulture);
    }

    /// <summary>
    /// A missing Publisher value counts as another publisher; otherwise the test is a
    /// case-insensitive substring match, so the publisher text may appear anywhere in the value.
    /// </summary>
    private static bool IsFromOtherPublisher(string publisher, IRegistryKey registryKey)
    {
        var publisherValue = registryKey.GetValue(RegistryStringConstants.RegKeyPublisher);

        return publisherValue == null ||
               !publisherValue.ToString().ToUpperInvariant().Contains(publisher.ToUpperInvariant(), StringComparison.InvariantCulture);
    }
}
