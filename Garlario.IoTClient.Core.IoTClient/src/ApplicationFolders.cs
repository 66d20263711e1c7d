using System;
using System.IO;

namespace Garlario.IoTClient.Core.IoTClient;

/// <summary>
/// ApplicationFolders contains the necessary paths
/// to Folders i.e. shared if IoTClient is installed as Service
/// </summary>
internal static class ApplicationFolders
{
    /// <summary>
    /// The shared folder is located in the CommonApplicationData folder.
    /// C:\ProgramData\Garlario\IoT-Client
    /// </summary>
    internal static string GetDataFolder()
        => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Garlario", "IoT-Client");

    /// <summary>
    /// The database folder is located in the shared folder.
    /// The database file has to be existing there for win-service runs.
    /// C:\ProgramData\Garlario\IoT-Client\Data
    /// </summary>
    internal static string GetDatabaseFolder()
        => Path.Combine(GetDataFolder(), "Data");
}
