/*
 * Hands out registry keys behind IRegistryKey: the three hive methods wrap the static base keys,
 * and TryGetRegistryKey opens one uninstall entry under HKEY_LOCAL_MACHINE. RegistryKeyWrapper
 * turns a missing key into a null-backed wrapper whose members return null or another such
 * wrapper, so OpenSubKey calls chain without null checks.
 */
using Microsoft.Win32;

namespace Garlario.IoTClient.Common.Services.Registry;

/// <inheritdoc />
public class RegistryService : IRegistryService
{
    /// <summary>
    /// Ends in a backslash, so the product code is appended directly, e.g. ...\Uninstall\ABC.
    /// </summary>
    private const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";

    public IRegistryKey LocalMachine() => new RegistryKeyWrapper(Microsoft.Win32.Registry.LocalMachine);

    public IRegistryKey CurrentUser() => new RegistryKeyWrapper(Microsoft.Win32.Registry.CurrentUser);

    public IRegistryKey ClassesRoot() => new RegistryKeyWrapper(Microsoft.Win32.Registry.ClassesRoot);

    public bool TryGetRegistryKey(string productCode, out IRegistryKey? registryKey)
    {
        registryKey = null;
        // Blank or whitespace codes never reach the registry.
        if (string.IsNullOrWhiteSpace(productCode))
        {
            return false;
        }

        // Opens read-only and gives null when the entry is absent; disposing the wrapper closes
        // the key.
        var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(UninstallKey + productCode);
        if (key is null)
        {
            return false;
        }

        registryKey = new RegistryKeyWrapper(key);
        return true;
    }

    /// <summary>
    /// Wraps a <see cref="RegistryKey"/> that may be null (a key that does not exist).
    /// </summary>
    private sealed class RegistryKeyWrapper : IRegistryKey
    {
        private readonly RegistryKey? _key;

        public RegistryKeyWrapper(RegistryKey? key) => _key = key;

        public string? Name => _key?.Name;

        /// <summary>
        /// A missing parent yields a missing child rather than null.
        /// </summary>
        public IRegistryKey OpenSubKey(string name) => new RegistryKeyWrapper(_key?.OpenSubKey(name));

        public string[]? GetSubKeyNames() => _key?.GetSubKeyNames();

        public string[]? GetValueNames() => _key?.GetValueNames();

        public object? GetValue(string? name) => _key?.GetValue(name);

        /// <summary>
        /// A missing key falls back to RegistryView.Default.
        /// </summary>
        public IRegistryKey OpenBaseKeyForLocalMachine() =>
            new RegistryKeyWrapper(RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, _key?.View ?? RegistryView.Default));

        public void Close() => _key?.Close();

        public void Dispose() => _key?.Dispose();
    }
}
