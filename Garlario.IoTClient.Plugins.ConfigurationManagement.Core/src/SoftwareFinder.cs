/*
 * Collects installed programs whose uninstall entries name a given publisher, reading both the
 * native and the Wow6432Node uninstall keys below the local machine's software key. GetProgramInfo
 * turns each uninstall subkey into a SoftwarePackage. It filters by publisher and builds the
 * package with its product code and with the upgrade code looked up through IRegistryHelper. It
 * also adds an ISO-formatted install date when one is stored. Entries are deduplicated by name and
 * version, and native entries take precedence over 32-bit ones. The driver manager then works on
 * the full list before entries with the placeholder name are dropped.
 */
using System.Globalization;
using Garlario.IoTClient.Common.Services.Registry;
using Garlario.IoTClient.Plugins.ConfigurationManagement.Contracts;
using Garlario.IoTClient.Plugins.ConfigurationManagement.Contracts.Models;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoTClient.Plugins.ConfigurationManagement.Core;

/// <summary>
/// Finds installed software.
/// </summary>
public class SoftwareFinder : ISoftwareFinder
{
    private readonly IDriverManager _driverManager;
    private readonly IRegistryHelper _registryHelper;
    private readonly IRegistryService _registryService;
    private readonly ILoggingChannel _loggingChannel;

    /// <summary>
    /// Initializes a new instance of the <see cref="SoftwareFinder"/> class.
    /// </summary>
    /// <param name="loggingChannelFactory">The logging helper instance.</param>
    /// <param name="driverManager">The driver manager instance.</param>
    /// <param name="registryHelper">The registry helper instance.</param>
    /// <param name="registryService">The registry Service instance.</param>
    public SoftwareFinder(ILoggingChannelFactory loggingChannelFactory, IDriverManager driverManager, IRegistryHelper registryHelper, IRegistryService registryService)
    {
        _driverManager = driverManager;
        _registryHelper = registryHelper;
        _registryService = registryService;

        _loggingChannel = loggingChannelFactory.CreateChannel(typeof(SoftwareFinder));
    }

    /// <inheritdoc/>
    public ICollection<SoftwarePackage> Get(PlatformType platformType)
    {
        var foundSoftware = new List<SoftwarePackage>();

        using (var registryKeyInstalledSoftware =
               _registryService.LocalMachine().OpenSubKey(RegistryStringConstants.Software))
        {
            using (var registryKeyRoot =
                   registryKeyInstalledSoftware.OpenSubKey(RegistryStringConstants
                       .RegKeyMicrosoftWindowsCurrentVersionUninstall))
            {
                // The native uninstall key is read first, so its entries are kept over matching
                // ones found later in the 32-bit view.
                if (registryKeyRoot.Name != null)
                {
                    foundSoftware.AddRange(GetPublisherSpecificProgramInfos(registryKeyRoot,
                        RegistryStringConstants.Garlario, platformType));
                }
            }

            using (var registryKeyRootWow6432Node =
                   registryKeyInstalledSoftware.OpenSubKey(RegistryStringConstants
                       .RegKeyWow6432NodeMicrosoftWindowsCurrentVersionUninstall))
            {
                if (registryKeyRootWow6432Node.Name != null)
                {
                    foreach (var software in GetPublisherSpecificProgramInfos(registryKeyRootWow6432Node, RegistryStringConstants.Garlario, platformType))
                    {
                        // A 32-bit entry with the same name and version as one already collected
                        // is skipped.
                        if (!CheckSoftwareAlreadyExist(foundSoftware, software))
                        {
                            foundSoftware.Add(software);
                        }
                    }
                }
            }
        }
        // Drivers are attached before the placeholder filter, so the driver manager also sees
        // entries whose name fell back to the placeholder; only the returned list leaves them out.
        _driverManager.FindAndAttachDrivers(foundSoftware);

        // Returns a new list, excluding entries that had no usable display name.
        return foundSoftware.Where(x => x.Name != RegistryStringConstants.DefaultPlaceholder).ToList();
    }

    private static bool CheckSoftwareAlreadyExist(IEnumerable<SoftwarePackage> softwarePackages, SoftwarePackage softwarePackage)
    {
        // Equality uses Name and Version only, with ordinal string comparison. Packages with
        // different product codes but equal name and version count as duplicates, and placeholder
        // values compare equal to each other.
        return softwarePackages.Any(s => s.Name == softwarePackage.Name && s.Version == softwarePackage.Version);
    }

    private IEnumerable<SoftwarePackage> GetPublisherSpecificProgramInfos(IRegistryKey registryKey, string publisher, PlatformType platformType)
    {
        var subKeyNames = registryKey.GetSubKeyNames();
        if (subKeyNames != null)
        {
            return AddPublisherSpecificProgramInfos(registryKey, publisher, platformType, subKeyNames);
        }

        return new List<SoftwarePackage>();
    }

    private IEnumerable<SoftwarePackage> AddPublisherSpecificProgramInfos(IRegistryKey registryKey, string publisher, PlatformType platformType, string[] subKeyNames)
    {
        var installedSoftware = new List<SoftwarePackage>();

        foreach (var subKeyName in subKeyNames)
        {
            // Each product subkey is disposed once its values are read; subkeys without a name are
            // skipped.
            using (var productSubKey = registryKey.OpenSubKey(subKeyName))
            {
                if (productSubKey.Name == null)
                {
                    continue;
                }

                var programInfo = GetProgramInfo(publisher, productSubKey, platformType);
                // Entries rejected by publisher or lacking a product code come back as null.
                // Within one uninstall key, only the first entry for each name and version is
                // kept.
                if (programInfo is null || CheckSoftwareAlreadyExist(installedSoftware, programInfo))
                {
                    continue;
                }
                installedSoftware.Add(programInfo);
            }
        }

        return installedSoftware;
    }

    private SoftwarePackage GetProgramInfo(string publisher, IRegistryKey registryKey, PlatformType platformType)
    {
        // IsFromOtherPublisher returns true when the publisher does not match, so a true result
        // rejects the entry.
        if (IsFromOtherPublisher(publisher, registryKey))
        {
            return null;
        }

        // A result of 0 means no usable install date was stored.
        var installDateAsInt = ExtractInstallDate(registryKey);
        var softwareEntry = CreateSoftwarePackage(registryKey, platformType);

        if (installDateAsInt > 0 && softwareEntry != null)
        {
            // The stored value is read as yyyyMMdd digits: the first four give the year, the next
            // two the month and the last two the day, at midnight UTC. A positive value shorter
            // than eight digits, or one that is not a valid calendar date, makes Substring or the
            // DateTime constructor throw.
            var installDateString = installDateAsInt.ToString(CultureInfo.InvariantCulture);
            var convertedDate = new DateTime(
                int.Parse(installDateString.Substring(0,4), CultureInfo.InvariantCulture),
                int.Parse(installDateString.Substring(4,2), CultureInfo.InvariantCulture),
                int.Parse(installDateString.Substring(6,2), CultureInfo.InvariantCulture),
                0, 0, 0, DateTimeKind.Utc);

            // The round-trip "o" format of a UTC DateTime has the shape
            // yyyy-MM-ddT00:00:00.0000000Z.
            softwareEntry.InstallationDate = convertedDate.ToString("o", CultureInfo.InvariantCulture);
            return softwareEntry;
        }

        // Only a null package is logged; a package without an install date is returned without an
        // InstallationDate.
        if (softwareEntry == null)
        {
            _loggingChannel.Log(() => "Cannot upload installed software information to cloud", Severity.Info);
        }

        return softwareEntry;
    }

    private static int ExtractInstallDate(IRegistryKey registryKey)
    {
        var result = 0;

        var installDate = registryKey.GetValue(RegistryStringConstants.InstallDate);
        if (installDate is null)
        {
            return result;
        }

        // The value goes through ToString whatever its stored type, so only text that parses as an
        // integer is accepted; anything else leaves 0.
        if (int.TryParse(installDate.ToString(), out int installDateAsInt))
        {
            result = installDateAsInt;
        }

        return result;
    }

    private SoftwarePackage CreateSoftwarePackage(IRegistryKey registryKey, PlatformType platformType)
    {
        var displayName = GetDisplayName(registryKey, platformType);
        var displayVersion = registryKey.GetValue(RegistryStringConstants.DisplayVersion)?.ToString();
        var installLocation = registryKey.GetValue(RegistryStringConstants.InstallLocation)?.ToString();
        // Without a product code no package is built, and the caller receives null.
        var productCode = CreateProductCode(registryKey);
        if (productCode is not null)
        {
            var upgradeCodeGuid = _registryHelper.GetUpgradeCode(registryKey, productCode);
            // Guid.ToString gives the hyphenated lowercase form. A missing upgrade code stays null
            // here and becomes the placeholder in CreateSoftwarePackageInstance.
            var upgradeCode = upgradeCodeGuid != null ? upgradeCodeGuid.ToString() : null;
            return CreateSoftwarePackageInstance(displayName, displayVersion, installLocation, productCode, upgradeCode);
        }

        return null;
    }

    private static SoftwarePackage CreateSoftwarePackageInstance(string name, string version, string installLocation, string productCode, string upgradeCode)
    {
        // Every null, empty or whitespace field falls back to DefaultPlaceholder, and PackageName
        // is filled from the display name just as Name is.
        return new SoftwarePackage
        {
            Name = !string.IsNullOrWhiteSpace(name) ? name : RegistryStringConstants.DefaultPlaceholder,
            Version = !string.IsNullOrWhiteSpace(version) ? version : RegistryStringConstants.DefaultPlaceholder,
            PackageName = !string.IsNullOrWhiteSpace(name) ? name : RegistryStringConstants.DefaultPlaceholder,
            InstallationPath = !string.IsNullOrWhiteSpace(installLocation) ? installLocation : RegistryStringConstants.DefaultPlaceholder,
            ProductCode = !string.IsNullOrWhiteSpace(productCode) ? productCode : RegistryStringConstants.DefaultPlaceholder,
            UpgradeCode = !string.IsNullOrWhiteSpace(upgradeCode) ? upgradeCode : RegistryStringConstants.DefaultPlaceholder,
        };
    }

    private static string CreateProductCode(IRegistryKey registryKey)
    {
        var name = registryKey.Name;
        if (name == null)
        {
            return null;
        }

        // The product code is the last segment of the key name with its braces removed; it may not
        // be a GUID, and then no upgrade code is found. Registry names are separated by '\' on
        // every platform.
        return name.Split('\\').Last()
            .Replace("{", "", StringComparison.InvariantCulture)
            .Replace("}", "", StringComparison.InvariantCulture);
    }

    private static string GetDisplayName(IRegistryKey registryKey, PlatformType platformType)
    {
        // For the two preinstaller platform types, each occurrence of the Preinstaller constant is
        // removed from the display name; a missing DisplayName stays null.
        if (platformType == PlatformType.Preinstaller || platformType == PlatformType.NukkiPreinstaller)
        {
            return registryKey.GetValue(RegistryStringConstants.DisplayName)?.ToString()?.Replace(RegistryStringConstants.Preinstaller, "", StringComparison.InvariantCulture);
        }

        return registryKey.GetValue(RegistryStringConstants.DisplayName)?.ToString();
    }

    private static bool IsFromOtherPublisher(string publisher, IRegistryKey registryKey)
    {
        var publisherValue = registryKey.GetValue(RegistryStringConstants.RegKeyPublisher);
        // A missing Publisher value counts as another publisher. Otherwise both strings are
        // upper-cased invariantly, and the publisher only needs to appear as a substring, so a
        // match is found in any letter case.
        return publisherValue is null || !publisherValue.ToString().ToUpperInvariant().Contains(publisher.ToUpperInvariant(), StringComparison.InvariantCulture);
    }
}
