/*
 * Looks up the MSI upgrade code that belongs to a product code by searching the UpgradeCodes key
 * under HKEY_LOCAL_MACHINE. Both codes are stored there in a packed form in which the characters
 * of each GUID part are reversed. The product code is converted to that form and matched against
 * the value names of each upgrade code subkey. The first matching subkey name is converted back
 * into a Guid.
 */
using System.Text;
using Garlario.IoTClient.Common.Services.Logging;
using Garlario.IoTClient.Common.Services.Registry;
using Garlario.IoTClient.Plugins.ConfigurationDataUploader.Contracts;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoTClient.Plugins.ConfigurationDataUploader.HelperForSoftwareSender;

/// <summary>
/// Helper class to support registry reading
/// </summary>
[System.Runtime.Versioning.SupportedOSPlatform("windows")]
public class RegistryHelper : IRegistryHelper
{
    /// <summary>
    /// A packed GUID is 32 hexadecimal characters with no dashes or braces.
    /// </summary>
    private const int ValidUpgradeCodeLength = 32;
    /// <summary>
    /// Group lengths whose characters are reversed: the first three GUID parts, then each of the
    /// remaining eight bytes as a pair.
    /// </summary>
    private static readonly int[] GuidRegistryFormatPattern = { 8, 4, 4, 2, 2, 2, 2, 2, 2, 2, 2 };

    /// <summary>
    /// Upgrade codes are written in msi in Reverse. This function retrieves it from the registry
    /// </summary>
    /// <param name="registryKey">Opened registry key</param>
    /// <param name="productCode">Product Code for which upgrade code is requested</param>
    public Guid? GetUpgradeCode(IRegistryKey registryKey, string productCode)
    {
        // A null key or a product code that does not parse as a GUID yields null instead of an
        // exception.
        if (registryKey is null || !Guid.TryParse(productCode, out Guid productCodeGuid))
        {
            return null;
        }

        // For example, 12345678-abcd-ef01-2345-6789abcdef01 becomes
        // 87654321dcba10fe32547698badcfe10.
        var searchString = ConvertToRegistryFormat(productCodeGuid);
        var upgradeCodeRegistryRoot = registryKey
            .OpenBaseKeyForLocalMachine()
            .OpenSubKey(RegistryStringConstants.UpgradeCodeRegistryKey);

        var upgradedSubKeyNames = upgradeCodeRegistryRoot.GetSubKeyNames();

        if (upgradedSubKeyNames is null)
        {
            return null;
        }

        // Returns null when no subkey lists the product.
        return FindUpgradeGuid(upgradedSubKeyNames, upgradeCodeRegistryRoot, searchString);
    }

    private static Guid? FindUpgradeGuid(string[] upgradedSubKeyNames, IRegistryKey upgradeCodeRegistryRoot, string productCodeSearchString)
    {
        Guid? upgradedGuid = null;

        // Returns on the first subkey whose value names contain the product; later matches are not
        // checked.
        foreach (var subKeyName in upgradedSubKeyNames)
        {
            var subKey = upgradeCodeRegistryRoot.OpenSubKey(subKeyName);
            var valueNames = subKey.GetValueNames();

            if (valueNames is not null && TryFindUpgradeGuid(productCodeSearchString, valueNames, subKey, out var guid))
            {
                return guid;
            }
        }

        return upgradedGuid;
    }

    private static bool TryFindUpgradeGuid(string productCodeSearchString, string[] valueNames, IRegistryKey subKey, out Guid? upgradedGuid)
    {
        upgradedGuid = null;

        // The search is case-insensitive, so the lowercase output of Guid.ToString matches value
        // names in either case.
        if (valueNames.Any(s => s.Contains(productCodeSearchString, StringComparison.OrdinalIgnoreCase)))
        {
            var keyName = subKey.Name;
            if (keyName is null)
            {
                return false;
            }

            if (TryConvertRegistryFormat(keyName, out Guid? convert))
            {
                upgradedGuid = convert;
                return true;
            }
        }

        return false;
    }

    private static bool TryConvertRegistryFormat(string name, out Guid? convertFromRegistryFormat)
    {
        convertFromRegistryFormat = default;

        // The key name can be a full path, so only its last segment is converted.
        var guidString = name.Split('\\').LastOrDefault();

        if (guidString == null)
        {
            return false;
        }

        convertFromRegistryFormat = ConvertFromRegistryFormat(guidString);

        if (convertFromRegistryFormat.HasValue)
        {
            return true;
        }

        return false;
    }

    private static string ConvertToRegistryFormat(Guid productCode)
    {
        // because it's a guid, no need for extra pattern checking
        return Reverse(productCode, GuidRegistryFormatPattern);
    }

    private static Guid? ConvertFromRegistryFormat(string upgradeCode)
    {
        // Any segment that is not exactly 32 characters is rejected as null.
        if (upgradeCode.Length != ValidUpgradeCodeLength)
        {
            return null;
        }

        // Reversing the same groups is its own inverse, so the packed string becomes a plain
        // 32-digit GUID that Guid.Parse accepts.
        upgradeCode = Reverse(upgradeCode, GuidRegistryFormatPattern);
        return Guid.Parse(upgradeCode);
    }

    private static string Reverse(object value, params int[] pattern)
    {
        // Dashes are removed so the pattern's 32 characters line up with the hexadecimal digits
        // alone.
        var temp = value.ToString()?.Replace("-", "", StringComparison.OrdinalIgnoreCase);
        var reversedString = new StringBuilder();

        int start = 0;
        foreach (var patternValue in pattern)
        {
            // Each group is cut from the running offset and appended reversed, so the output is as
            // long as the sum of the pattern, 32.
            reversedString.Append(temp?.Substring(start, patternValue).Reverse().ToArray());
            start += patternValue;
        }

        return reversedString.ToString();
    }
}
