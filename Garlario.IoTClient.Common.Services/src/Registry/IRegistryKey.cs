namespace Garlario.IoTClient.Common.Services.Registry;

/// <summary>
/// A registry key. A key that does not exist is still handed out: its Name is null, its name
/// lists are null, its values are null and its subkeys are missing keys too.
/// </summary>
public interface IRegistryKey : IDisposable
{
    /// <summary>
    /// The full path of the key (e.g. HKEY_LOCAL_MACHINE\Software), null for a missing key.
    /// </summary>
    string? Name { get; }

    IRegistryKey OpenSubKey(string name);

    string[]? GetSubKeyNames();

    string[]? GetValueNames();

    /// <summary>
    /// The value with the given name, null or empty for the key's default value; null when absent.
    /// </summary>
    object? GetValue(string? name);

    /// <summary>
    /// The local machine hive in the same registry view as this key.
    /// </summary>
    IRegistryKey OpenBaseKeyForLocalMachine();

    void Close();
}
