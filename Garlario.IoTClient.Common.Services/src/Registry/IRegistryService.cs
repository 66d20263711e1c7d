namespace Garlario.IoTClient.Common.Services.Registry;

/// <summary>
/// Access to the registry hives the IoT client and its plug-ins read.
/// </summary>
public interface IRegistryService
{
    IRegistryKey LocalMachine();

    IRegistryKey CurrentUser();

    IRegistryKey ClassesRoot();

    /// <summary>
    /// Opens the uninstall entry of the installed product with the given product code; false when
    /// the code is empty or no such entry exists.
    /// </summary>
    bool TryGetRegistryKey(string productCode, out IRegistryKey? registryKey);
}
