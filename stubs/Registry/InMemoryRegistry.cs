// Stand-in for the Windows registry (Microsoft.Win32.Registry), which this machine does not have.
// Tests and tries hand an InMemoryRegistryService to the code that takes an IRegistryService
// (RegistryService is the real implementation). Keys and values are set by the test, or read from
// a file in the .reg export format (sections [HIVE\path], lines "name"="text", "name"=dword:hex, @="default").
using System.Globalization;
using System.Text.RegularExpressions;
using Garlario.IoTClient.Common.Services.Registry;

namespace Stubs.Registry;

/// <summary>
/// Three hives, HKEY_LOCAL_MACHINE, HKEY_CURRENT_USER and HKEY_CLASSES_ROOT, each a tree of keys.
/// </summary>
public sealed class InMemoryRegistryService : IRegistryService
{
    private const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";

    public InMemoryRegistryService()
    {
        LocalMachineHive = new InMemoryRegistryKey("HKEY_LOCAL_MACHINE", null);
        LocalMachineHive.LocalMachine = LocalMachineHive;
        CurrentUserHive = new InMemoryRegistryKey("HKEY_CURRENT_USER", LocalMachineHive);
        ClassesRootHive = new InMemoryRegistryKey("HKEY_CLASSES_ROOT", LocalMachineHive);
    }

    public InMemoryRegistryKey LocalMachineHive { get; }

    public InMemoryRegistryKey CurrentUserHive { get; }

    public InMemoryRegistryKey ClassesRootHive { get; }

    public IRegistryKey LocalMachine() => LocalMachineHive;

    public IRegistryKey CurrentUser() => CurrentUserHive;

    public IRegistryKey ClassesRoot() => ClassesRootHive;

    public bool TryGetRegistryKey(string productCode, out IRegistryKey? registryKey)
    {
        registryKey = string.IsNullOrWhiteSpace(productCode) ? null : LocalMachineHive.OpenSubKey(UninstallKey + productCode);
        if (registryKey?.Name is null)
        {
            registryKey = null;
            return false;
        }

        return true;
    }

    /// <summary>
    /// Fills a new registry from a .reg style file.
    /// </summary>
    public static InMemoryRegistryService Load(string path)
    {
        var registry = new InMemoryRegistryService();
        InMemoryRegistryKey? current = null;
        foreach (var rawLine in File.ReadLines(path))
        {
            var line = rawLine.Trim();
            if (line.StartsWith('[') && line.EndsWith(']'))
            {
                var fullPath = line[1..^1];
                var separator = fullPath.IndexOf('\\');
                var hive = separator < 0 ? fullPath : fullPath[..separator];
                var root = registry.Hive(hive);
                current = separator < 0 ? root : root.CreateSubKey(fullPath[(separator + 1)..]);
            }
            else if (current is not null && (line.StartsWith('"') || line.StartsWith('@')))
            {
                var nameEnd = line.StartsWith('@') ? 1 : line.IndexOf("\"=", 1, StringComparison.Ordinal) + 1;
                var name = line.StartsWith('@') ? null : Unescape(line[1..(nameEnd - 1)]);
                var data = line[(nameEnd + 1)..];
                object value = data.StartsWith("dword:", StringComparison.OrdinalIgnoreCase)
                    ? int.Parse(data[6..], NumberStyles.HexNumber, CultureInfo.InvariantCulture)
                    : Unescape(data[1..^1]);
                current.SetValue(name, value);
            }
        }

        return registry;
    }

    private InMemoryRegistryKey Hive(string name) => name.ToUpperInvariant() switch
    {
        "HKEY_LOCAL_MACHINE" or "HKLM" => LocalMachineHive,
        "HKEY_CURRENT_USER" or "HKCU" => CurrentUserHive,
        "HKEY_CLASSES_ROOT" or "HKCR" => ClassesRootHive,
        _ => throw new InvalidDataException("Unknown registry hive: " + name)
    };

    private static string Unescape(string text) => Regex.Replace(text, @"\\(.)", "$1");
}

/// <summary>
/// A key of the in-memory registry. Names of subkeys and values ignore case, as in Windows.
/// Opening a key that does not exist gives a missing key: Name, GetSubKeyNames, GetValueNames
/// and GetValue answer null, and its subkeys are missing too.
/// </summary>
public sealed class InMemoryRegistryKey : IRegistryKey
{
    private readonly Dictionary<string, InMemoryRegistryKey> _subKeys = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, object> _values = new(StringComparer.OrdinalIgnoreCase);
    private readonly bool _exists;

    internal InMemoryRegistryKey(string? name, InMemoryRegistryKey? localMachine, bool exists = true)
    {
        Name = name;
        LocalMachine = localMachine;
        _exists = exists;
    }

    internal InMemoryRegistryKey? LocalMachine { get; set; }

    public string? Name { get; }

    /// <summary>
    /// Creates the key and the keys on its path (separated by '\') where missing; returns the last.
    /// </summary>
    public InMemoryRegistryKey CreateSubKey(string path)
    {
        var key = this;
        foreach (var part in path.Split('\\', StringSplitOptions.RemoveEmptyEntries))
        {
            if (!key._subKeys.TryGetValue(part, out var next))
            {
                next = new InMemoryRegistryKey(key.Name + "\\" + part, LocalMachine);
                key._subKeys[part] = next;
            }

            key = next;
        }

        return key;
    }

    /// <summary>
    /// Sets a value; a null or empty name is the key's default value. Returns this key.
    /// </summary>
    public InMemoryRegistryKey SetValue(string? name, object value)
    {
        _values[name ?? string.Empty] = value;
        return this;
    }

    public IRegistryKey OpenSubKey(string name)
    {
        var key = this;
        foreach (var part in name.Split('\\', StringSplitOptions.RemoveEmptyEntries))
        {
            if (!key._subKeys.TryGetValue(part, out var next))
            {
                return new InMemoryRegistryKey(null, LocalMachine, exists: false);
            }

            key = next;
        }

        return key;
    }

    public string[]? GetSubKeyNames() => _exists ? _subKeys.Values.Select(k => k.Name![(k.Name!.LastIndexOf('\\') + 1)..]).ToArray() : null;

    public string[]? GetValueNames() => _exists ? _values.Keys.ToArray() : null;

    public object? GetValue(string? name) => _values.GetValueOrDefault(name ?? string.Empty);

    public IRegistryKey OpenBaseKeyForLocalMachine() => LocalMachine ?? this;

    public void Close()
    {
    }

    public void Dispose()
    {
    }
}
