/*
 * Looks up an installed product's upgrade code by scanning the subkeys under the upgrade-code
 * registry root. GetUpgradeCode converts the product-code GUID into its packed registry form.
 * FindUpgradeGuid then walks each subkey, and TryFindUpgradeGuid checks whether any value name
 * contains that packed code. The last name segment of the first matching subkey is unpacked back
 * into a Guid. Packing and unpacking share Reverse and one segment pattern, so a single pattern
 * converts in both directions.
 */
using System.Runtime.Versioning;
using System.Text;
using Garlario.IoTClient.Common.Services.Registry;
using Garlario.IoTClient.Plugins.ConfigurationManagement.Contracts;

namespace Garlario.IoTClient.Plugins.ConfigurationManagement.Core;

/// <summary>
/// Class for reading from registry.
/// </summary>
[SupportedOSPlatform("windows")]
public class RegistryHelper : IRegistryHelper
{
    /// <summary>
    /// A packed GUID has 32 hex digits and no separators; subkey names of any other length are
    /// skipped rather than parsed.
    /// </summary>
    private const int ValidUpgradeCodeLength = 32;
    /// <summary>
    /// Segment lengths summing to 32 that Reverse flips one by one: the first three GUID groups are
    /// reversed whole, and the remaining sixteen digits are reversed in pairs. Applying it twice
    /// returns the input.
    /// </summary>
    private static readonly int[] GuidRegistryFormatPattern = { 8, 4, 4, 2, 2, 2, 2, 2, 2, 2, 2 };

    /// <summary>
    /// Get the upgrade code for the provided product code from the registry.
    /// </summary>
    /// <param name="registryKey">The registry key.</param>
    /// <param name="productCode">The product code.</param>
    public Guid? GetUpgradeCode(IRegistryKey registryKey, string productCode)
    {
        // A null key, or a product code that Guid.TryParse rejects, yields no upgrade code instead
        // of an exception.
        if (registryKey == null || !Guid.TryParse(productCode, out var productCodeAsGuid))
        {
            return null!;
        }

        var productCodeForSearch = ConvertToRegistryFormat(productCodeAsGuid);

        var upgradeCodeRegistryRoot = registryKey.OpenBaseKeyForLocalMachine()
            .OpenSubKey(RegistryStringConstants.UpgradeCodeRegistryKey);
        // When the root reports no subkey names, there is nothing to search.
        var upgradedSubKeyNames = upgradeCodeRegistryRoot.GetSubKeyNames();
        if (upgradedSubKeyNames == null)
        {
            return null;
        }

        return FindUpgradeGuid(upgradedSubKeyNames, upgradeCodeRegistryRoot, productCodeForSearch);
    }

    private static Guid? FindUpgradeGuid(string[] upgradedSubKeyNames, IRegistryKey upgradeCodeRegistryRoot, string productCodeSearchString)
    {
        // Subkeys are checked in the order returned, and the first one whose value names contain
        // the packed product code wins.
        foreach (var subKeyName in upgradedSubKeyNames)
        {
            var subKey = upgradeCodeRegistryRoot.OpenSubKey(subKeyName);
            var valueNames = subKey.GetValueNames();
            if (valueNames == null)
            {
                continue;
            }

            if (TryFindUpgradeGuid(productCodeSearchString, valueNames, subKey, out var foundUpgradeGuid))
            {
                return foundUpgradeGuid;
            }
        }

        return null;
    }

    private static bool TryFindUpgradeGuid(string productCodeSearchString, string[] valueNames, IRegistryKey subKey, out Guid? upgradeGuid)
    {
        upgradeGuid = null;
        // The match is a case-insensitive substring test on value names, so the packed product
        // code is found in either letter case.
        if (valueNames.Any(s => s.Contains(productCodeSearchString, StringComparison.OrdinalIgnoreCase)))
        {
            if (subKey.Name == null)
            {
                return false;
            }

            if (TryConvertRegistryFormat(subKey.Name, out var upgradeCodeAsGuid))
            {
                upgradeGuid = upgradeCodeAsGuid;
                return true;
            }
        }

        return false;
    }

    private static bool TryConvertRegistryFormat(string name, out Guid? upgradeCode)
    {
        upgradeCode = null;

        // Key names are full paths; only the part after the last backslash holds the packed
        // upgrade code.
        var nameWithoutPath = name.Split('\\').LastOrDefault();
        if (nameWithoutPath == null)
        {
            return false;
        }

        upgradeCode = ConvertFromRegistryFormat(nameWithoutPath);
        if (upgradeCode != null)
        {
            return true;
        }

        return false;
    }

    private static string ConvertToRegistryFormat(Guid productCode)
    {
        return Reverse(productCode, GuidRegistryFormatPattern);
    }

    private static Guid? ConvertFromRegistryFormat(string upgradeCode)
    {
        if (upgradeCode.Length != ValidUpgradeCodeLength)
        {
            return null;
        }

        upgradeCode = Reverse(upgradeCode, GuidRegistryFormatPattern);

        // The 32-digit string is parsed as a GUID written without hyphens; a name of the right
        // length with non-hex characters makes Guid.Parse throw.
        return Guid.Parse(upgradeCode);
    }

    /// <summary>
    /// Strips hyphens from the value's string form, then reverses each run of digits in the lengths
    /// the pattern gives, in order. Example: GUID 01234567-89ab-cdef-0123-456789abcdef gives the
    /// digits 0123456789abcdef0123456789abcdef and then 76543210ba98fedc1032547698badcfe.
    /// </summary>
    private static string Reverse(object value, params int[] pattern)
    {
        string? hexDigits = value.ToString()?.Replace("-", "", StringComparison.OrdinalIgnoreCase);
        var result = new StringBuilder();
        var offset = 0;
        foreach (var segmentLength in pattern)
        {
            result.Append(hexDigits != null ? new string(hexDigits.Substring(offset, segmentLength).Reverse().ToArray()) : null);
            offset += segmentLength;
        }

        return result.ToString();
    }
}
