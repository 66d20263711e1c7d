/*
 * Collects driver executables registered as COM servers and attaches them as modules to an
 * installed software package. FindAndAttachDrivers first works out a directory for module INI
 * files from the registry, then scans HKEY_CLASSES_ROOT for matching keys. For each key it follows
 * the CLSID to the LocalServer32 command line and turns every existing executable found there into
 * a SoftwarePackage in _driverList. It then enriches each entry with file version data and adds it
 * to the Modules of the package whose name matches the platform. _driverList is the state shared
 * across these steps and is rebuilt on every call.
 */
using Garlario.IoTClient.Common.Services.Logging;
using Garlario.IoTClient.Common.Services.Registry;
using Garlario.IoTClient.Common.Util.Wrappers;
using Garlario.IoTClient.Plugins.ConfigurationDataUploader.Contracts;
using Garlario.IoTClient.Plugins.ConfigurationDataUploader.DTO;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoTClient.Plugins.ConfigurationDataUploader.HelperForSoftwareSender;

internal class DriverManager : IDriverManager
{
    /// <summary>
    /// Only HKEY_CLASSES_ROOT subkeys whose names start with this prefix, compared
    /// case-insensitively, are treated as driver candidates.
    /// </summary>
    private const string DriverPrefix = "FACTS.";

    private readonly IRegistryService _registryService;
    private readonly IFile _file;
    private readonly IFileInfoWrapper _fileInfoWrapper;
    private readonly IDirectory _directory;
    private readonly IModuleIniFiller _moduleIniFiller;
    private readonly ILoggingChannel _loggingChannel;

    /// <summary>
    /// The _evowareData value under this key is tried first in HKEY_CURRENT_USER and then in
    /// HKEY_LOCAL_MACHINE as the INI directory.
    /// </summary>
    private readonly string _evowareRegistryKey = "SOFTWARE\\Wow6432Node\\GARLARIO\\EVOware";
    private readonly string _evowareData = "_evowareData";

    /// <summary>
    /// Fallback source for the INI directory: AppData is read from HKEY_CURRENT_USER and Common
    /// AppData from HKEY_LOCAL_MACHINE, each with _garlarioVisionxRegistryPath appended.
    /// </summary>
    private readonly string _softwareMicrosoftWindowsCurrentversionExplorerShellFolders =
        "Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders";

    private readonly string _appData = "AppData";
    private readonly string _commonAppData = "Common AppData";
    private readonly string _garlarioVisionxRegistryPath = "\\GARLARIO\\VisionX";
    /// <summary>
    /// Filled by TakeCommandLineFromRegistryAndSearchForExecutable during a scan and read back by
    /// FindAndAttachDrivers.
    /// </summary>
    private List<SoftwarePackage> _driverList = new List<SoftwarePackage>();

    public DriverManager(
        ILoggingChannelFactory loggingChannelFactory,
        IRegistryService registryService,
        IFile file,
        IFileInfoWrapper fileInfoWrapper,
        IDirectory directory,
        IModuleIniFiller moduleIniFiller)
    {
        _registryService = registryService;
        _file = file;
        _fileInfoWrapper = fileInfoWrapper;
        _directory = directory;
        _moduleIniFiller = moduleIniFiller;
        _loggingChannel = loggingChannelFactory.CreateChannel(typeof(DriverManager));
    }

    public void FindAndAttachDrivers(IEnumerable<SoftwarePackage> packages, PlatformTypes platform)
    {
        // Reset before scanning so drivers found by an earlier call are not attached a second
        // time.
        _driverList = new List<SoftwarePackage>();
        // Materialized once because the package lookup below runs again for every driver.
        SoftwarePackage[] packageArr = packages.ToArray();

        FillDriversListAvailableDrivers();

        foreach(var driver in _driverList)
        {
            try
            {
                // Version data is read from the executable path stored by the scan; a null
                // FileVersion or FileName leaves the scanned value in place.
                IFileInfoWrapper fileInfoWrapper = _fileInfoWrapper.GetVersionInfo(driver.InstallationPath);

                if (fileInfoWrapper.FileVersion != null)
                {
                    driver.Version = fileInfoWrapper.FileVersion;
                }

                if (fileInfoWrapper.FileName != null)
                {
                    driver.InstallationPath = fileInfoWrapper.FileName;
                    // PackageName comes from the path the wrapper reports, not from the registry
                    // command line.
                    driver.PackageName = _fileInfoWrapper.GetFileInfoName(driver.InstallationPath);
                }

                // The lookup does not depend on the driver, so every driver goes to the same
                // package: the first one whose Name contains the platform name, ignoring case.
                SoftwarePackage? product = packageArr.FirstOrDefault(d => d.Name.Contains(platform.ToString(), StringComparison.OrdinalIgnoreCase));

                // If no package matches, the driver's version and path are still updated, but it
                // is not attached anywhere.
                if (product != null)
                {
                    driver.InstallationDate = product.InstallationDate;
                    product.Modules.Add(driver);
                }
            }
            catch(System.Exception e)
            {
                // Caught per driver, so one unreadable file does not stop the remaining drivers
                // from being attached.
                _loggingChannel.LogException(() => "Exception in FindAndAttachDrivers!", e);
            }
        }
    }

    private void FillDriversListAvailableDrivers()
    {
        // Resolved once per scan and passed to every key, because the module name lookup needs it
        // for each executable.
        string iniPath = GetDriverIniPath();
        var roots = _registryService.ClassesRoot().GetSubKeyNames();

        // Without subkey names the scan finds nothing and _driverList stays empty.
        if (roots is null)
        {
            return;
        }

        foreach (string key in roots)
        {
            // For example, FACTS.Robot is scanned, while FACTS.Robot.1 and a key named exactly
            // FACTS. are skipped.
            if (key.Length > DriverPrefix.Length &&
                key.Substring(0, DriverPrefix.Length).Equals(DriverPrefix, StringComparison.OrdinalIgnoreCase) &&
                !key.EndsWith(".1", StringComparison.Ordinal))
            {
                TestAndAdd(key, iniPath);
            }
        }
    }

    private string GetDriverIniPath()
    {
        // The Try methods assign path only when their registry value is not null, so a value can
        // remain here even if its directory check failed.
        var path = string.Empty;

        if (TryCurrentUserEvowareRegistryKey(ref path))
        {
            return path;
        }

        if (TryLocalMachineEvowareRegistryKey(ref path))
        {
            return path;
        }

        if (TryCurrentUserSoftwareExplorerShellRegistry(ref path))
        {
            return path;
        }

        // try default
        TryLocalMachineExplorerShell(ref path);
        // Returns the last non-null candidate assigned by any attempt, even if that directory does
        // not exist, or an empty string if every registry value was missing.
        return path;
    }

    private void TestAndAdd(string key, string iniPath)
    {
        try
        {
            // The chain runs from the key name to its CLSID default value, then to the Wow6432Node
            // CLSID entry, then to the LocalServer32 command line; each missing step ends this key
            // without adding anything.
            using (IRegistryKey? root = _registryService.ClassesRoot().OpenSubKey(key))
            {
                if (root.Name is null)
                {
                    return;
                }

                string? clsid;

                using (IRegistryKey? classidkey = root.OpenSubKey("CLSID"))
                {
                    if (classidkey.Name is null)
                    {
                        return;
                    }

                    // Passing null to GetValue reads the key's default value, which holds the
                    // CLSID string.
                    clsid = classidkey.GetValue(null) as string;

                    if (clsid is null)
                    {
                        return;
                    }
                }

                // The CLSID is looked up in the Wow6432Node view, where registrations of 32-bit
                // COM servers live on 64-bit Windows.
                using (IRegistryKey? classIdkey2 = _registryService.ClassesRoot().OpenSubKey(@"Wow6432Node\CLSID\" + clsid))
                {
                    if (classIdkey2.Name is null)
                    {
                        return;
                    }

                    using (IRegistryKey? k = classIdkey2.OpenSubKey("LocalServer32"))
                    {
                        // The default value of LocalServer32 is the command line that starts the
                        // out-of-process server and may include quotes and arguments.
                        var localServerValue = k.GetValue(null) as string;

                        if (localServerValue is null)
                        {
                            return;
                        }

                        TakeCommandLineFromRegistryAndSearchForExecutable(iniPath, localServerValue);
                    }
                }
            }
        }
        catch(System.Exception e)
        {
            // Failures are logged per key, and FillDriversListAvailableDrivers continues with the
            // next key.
            _loggingChannel.LogException(() => $"Driver with Registry Key: {key} with iniPath: {iniPath} couldn't be added", e);
        }
    }

    private void TakeCommandLineFromRegistryAndSearchForExecutable(string iniPath, string localServerValue)
    {
        int lastSpace;

        // Tries the whole command line, then drops the text after the last space and tries again.
        // For "C:\Program Files\X\drv.exe" /auto, the second pass trims the quotes to C:\Program
        // Files\X\drv.exe, which matches.
        do
        {
            var executable = localServerValue.Trim('"');

            // The INI lookup runs for every candidate, including ones that turn out not to be
            // files.
            var name = _moduleIniFiller.FillModuleIni(executable, iniPath);

            if (_file.Exists(executable))
            {
                var extension = _fileInfoWrapper.GetFileExtension(executable);
                // Removes every case-insensitive occurrence of the extension, so drv.exe gives
                // drv.
                var infoName = _fileInfoWrapper.GetFileInfoName(executable)
                    .Replace(extension, string.Empty, StringComparison.OrdinalIgnoreCase);

                // An empty module name from the INI falls back to the file name without its
                // extension. Each existing candidate in the loop adds its own entry.
                SoftwarePackage driver = new SoftwarePackage()
                {
                    Name = name == string.Empty ? infoName : name,
                    InstallationPath = executable,
                };

                _driverList.Add(driver);
            }

            // The loop ends once the remaining text has no space, after that last piece has been
            // tried.
            lastSpace = localServerValue.LastIndexOf(' ');

            if (lastSpace > -1)
            {
                localServerValue = localServerValue.Substring(0, lastSpace);
            }
        } while (lastSpace != -1);
    }

    private object? GetRegistryValue(IRegistryKey root, string subKeyPath, string valueName)
    {
        object? keyValue = null;

        try
        {
            // Any failure, such as a missing subkey, is logged and yields null, so callers treat
            // it like an absent value.
            IRegistryKey subKey = root.OpenSubKey(subKeyPath);
            keyValue = subKey.GetValue(valueName);
            subKey.Close();
        }
        catch (System.Exception ex)
        {
            _loggingChannel.LogException(() => $"Registry Key: {subKeyPath} not found", ex);
        }

        return keyValue;
    }

    /// <summary>
    /// A registry value counts only if its directory exists; otherwise false is returned, but path
    /// keeps the value.
    /// </summary>
    private bool TryCurrentUserEvowareRegistryKey(ref string path)
    {
        var currentUserEvowareKey = GetRegistryValue(_registryService.CurrentUser(), _evowareRegistryKey, _evowareData) as string;

        if (currentUserEvowareKey is not null)
        {
            path = currentUserEvowareKey;

            if (_directory.Exists(path))
            {
                return true;
            }
        }

        return false;
    }

    private bool TryCurrentUserSoftwareExplorerShellRegistry(ref string path)
    {
        var currentUserSoftwareKey = GetRegistryValue(_registryService.CurrentUser(), _softwareMicrosoftWindowsCurrentversionExplorerShellFolders, _appData) as string;

        if (currentUserSoftwareKey is not null)
        {
            path = currentUserSoftwareKey + _garlarioVisionxRegistryPath;

            if (_directory.Exists(path))
            {
                return true;
            }
        }

        return false;
    }

    private bool TryLocalMachineEvowareRegistryKey(ref string path)
    {
        var localMachineEvowareKey = GetRegistryValue(_registryService.LocalMachine(), _evowareRegistryKey, _evowareData) as string;

        if (localMachineEvowareKey is not null)
        {
            path = localMachineEvowareKey;

            if (_directory.Exists(path))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Last resort. GetDriverIniPath ignores the result and returns whatever path holds afterwards.
    /// </summary>
    private bool TryLocalMachineExplorerShell(ref string path)
    {
        var localMachineExplorerKey = GetRegistryValue(_registryService.LocalMachine(), _softwareMicrosoftWindowsCurrentversionExplorerShellFolders, _commonAppData) as string;

        if (localMachineExplorerKey is not null)
        {
            path = localMachineExplorerKey + _garlarioVisionxRegistryPath;

            if (_directory.Exists(path))
            {
                return true;
            }
        }

        return false;
    }
}
