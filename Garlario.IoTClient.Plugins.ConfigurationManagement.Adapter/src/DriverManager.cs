/*
 * Finds driver executables registered as COM local servers under classes root and attaches them as
 * modules to the software package that matches the instrument's device type. FindAndAttachDrivers
 * rebuilds the driver list by scanning ProgIDs that carry the driver prefix. TestAndAdd follows
 * each ProgID to its 32-bit LocalServer32 command line, which is then turned into an existing file
 * and named through ModuleIniFiller. The ini directory comes from GetDriverIniPath's ordered
 * registry lookups, and each driver is enriched with file version data before it is attached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garlario.IoTClient.Common.Services.Registry;
using Garlario.IoTClient.Common.Util.Wrappers;
using Garlario.IoTClient.Plugins.ConfigurationManagement.Contracts;
using Garlario.IoTClient.Plugins.ConfigurationManagement.Contracts.Models;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoTClient.Plugins.ConfigurationManagement.Adapter
{
    internal class DriverManager : IDriverManager
    {
        private const string DriverPrefix = "FACTS.";
        private readonly IRegistryService _registryService;
        private readonly IFile _file;
        private readonly IFileInfoWrapper _fileInfoWrapper;
        private readonly IDirectory _directory;
        private readonly IModuleIniFiller _moduleIniFiller;
        private readonly ILoggingChannel _loggingChannel;
        /// <summary>
        /// Read once at construction from the repository's instrument id, so later changes to that
        /// id are not seen by this singleton.
        /// </summary>
        private readonly string _deviceType;
        private readonly string _evowareRegistryKey = @"SOFTWARE\Wow6432Node\GARLARIO\EVOware";
        private readonly string _evowareData = "_evowareData";
        private readonly string _softwareMicrosoftWindowsCurrentversionExplorerShellFolders = @"Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders";
        private readonly string _appData = "AppData";
        private readonly string _commonAppData = "Common AppData";
        private readonly string _garlarioVisionxRegistryPath = @"\GARLARIO\VisionX";

        /// <summary>
        /// Rebuilt on every FindAndAttachDrivers call and appended to by
        /// TakeCommandLineFromRegistryAndSearchForExecutable.
        /// </summary>
        private List<SoftwarePackage> _driverList = new();

        public DriverManager(
            ILoggingChannelFactory loggingChannelFactory,
            IConfigurationManagementRepository configurationManagementRepository,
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
            _deviceType = configurationManagementRepository.InstrumentId.Type;
        }

        public void FindAndAttachDrivers(IEnumerable<SoftwarePackage> packages)
        {
            _driverList = new List<SoftwarePackage>();
            // The packages are materialized once so the per-driver search below does not
            // re-enumerate the source.
            var packageArray = packages.ToArray();

            FillDriversListAvailableDrivers();

            foreach (var driver in _driverList)
            {
                // A failure for one driver is logged and the loop moves on to the next.
                try
                {
                    var versionInfo = _fileInfoWrapper.GetVersionInfo(driver.InstallationPath);
                    if (versionInfo.FileVersion != null)
                    {
                        driver.Version = versionInfo.FileVersion;
                    }

                    if (versionInfo.FileName != null)
                    {
                        driver.InstallationPath = versionInfo.FileName;
                        driver.PackageName = _fileInfoWrapper.GetFileInfoName(driver.InstallationPath);
                    }

                    // The predicate ignores the driver, so every driver goes to the same package:
                    // the first whose Name contains the device type, ignoring case. An empty
                    // device type matches the first package, and a null one makes Contains throw,
                    // which the catch logs.
                    var matchingPackage =
                        packageArray.FirstOrDefault(d => d.Name.Contains(_deviceType, StringComparison.OrdinalIgnoreCase));

                    if (matchingPackage != null)
                    {
                        // With no matching package, the driver is not attached anywhere.
                        driver.InstallationDate = matchingPackage.InstallationDate;
                        matchingPackage.Modules.Add(driver);
                    }
                }
                catch (Exception ex)
                {
                    _loggingChannel.LogException(() => "Exception in FindAndAttachDrivers!", ex);
                }
            }
        }

        private void FillDriversListAvailableDrivers()
        {
            var iniPath = GetDriverIniPath();

            // Subkey names are read once, and each candidate then reopens classes root in
            // TestAndAdd.
            var registrySubKeyNames = _registryService.ClassesRoot().GetSubKeyNames();

            if (registrySubKeyNames == null)
            {
                return;
            }

            foreach (var key in registrySubKeyNames)
            {
                // A key must be longer than the prefix, start with it in any case and not end in
                // ".1". For example, facts.Pump passes, while FACTS. and FACTS.Pump.1 are skipped.
                if (key.Length <= DriverPrefix.Length ||
                    !key.Substring(0, DriverPrefix.Length).Equals(DriverPrefix, StringComparison.OrdinalIgnoreCase) ||
                    key.EndsWith(".1", StringComparison.Ordinal))
                {
                    continue;
                }

                TestAndAdd(key, iniPath);
            }
        }

        /// <summary>
        /// Candidates are tried in this order: the EVOware data value under current user, then
        /// under local machine, then the current user AppData folder plus \GARLARIO\VisionX, then
        /// Common AppData plus the same suffix. A candidate wins only if its directory exists. If
        /// none does, the result is the last candidate read, or empty when no value was found.
        /// </summary>
        private string GetDriverIniPath()
        {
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

            TryLocalMachineExplorerShell(ref path);

            return path;
        }

        /// <summary>
        /// Follows the ProgID to its CLSID default value, then to Wow6432Node\CLSID\{that
        /// value}\LocalServer32 and its default value. Any exception on the way is logged and the
        /// key is skipped, so one broken registration does not stop the scan.
        /// </summary>
        private void TestAndAdd(string key, string iniPath)
        {
            try
            {
                using var progIdKey = _registryService.ClassesRoot().OpenSubKey(key);

                if (progIdKey.Name is null)
                {
                    return;
                }

                string clsid;
                using (var clsidKey = progIdKey.OpenSubKey("CLSID"))
                {
                    if (clsidKey.Name is null)
                    {
                        return;
                    }

                    // GetValue(null) reads the key's default value.
                    clsid = clsidKey.GetValue(null) as string;

                    if (clsid is null)
                    {
                        return;
                    }
                }

                using var wow6432ClsidKey = _registryService.ClassesRoot().OpenSubKey(@"Wow6432Node\CLSID\" + clsid);

                if (wow6432ClsidKey.Name is null)
                {
                    return;
                }

                using var localServer = wow6432ClsidKey.OpenSubKey("LocalServer32");

                var localServerValue = localServer.GetValue(null) as string;

                if (localServerValue is null)
                {
                    return;
                }

                TakeCommandLineFromRegistryAndSearchForExecutable(iniPath, localServerValue);
            }
            catch (Exception ex)
            {
                _loggingChannel.LogException(() => $"Driver with Registry Key: {key} with iniPath: {iniPath} couldn't be added", ex);
            }
        }

        /// <summary>
        /// The registry value is a command line whose path may contain spaces and may be followed
        /// by arguments, so the whole string is tried first and then cut at the last blank until
        /// none remains. Example: "C:\Program Files\Drv\drv.exe" /auto first trims to C:\Program
        /// Files\Drv\drv.exe" /auto, which is not a file. Next, "C:\Program Files\Drv\drv.exe"
        /// becomes C:\Program Files\Drv\drv.exe, which exists and is added. Finally C:\Program is
        /// tried. Every candidate that exists adds its own entry.
        /// </summary>
        private void TakeCommandLineFromRegistryAndSearchForExecutable(string iniPath, string localServerValue)
        {
            int indexLastBlank;
            do
            {
                var exeFile = localServerValue.Trim('"');

                // The ini lookup runs for every candidate, including ones that are not files; its
                // result is used only when the candidate exists.
                var moduleName = _moduleIniFiller.FillModuleIni(exeFile, iniPath);

                if (_file.Exists(exeFile))
                {
                    var extension = _fileInfoWrapper.GetFileExtension(exeFile);
                    // Example: drv.exe with extension .exe gives drv, the fallback name when the
                    // ini supplies no module name.
                    var exeFileName = _fileInfoWrapper.GetFileInfoName(exeFile).Replace(extension, string.Empty, StringComparison.OrdinalIgnoreCase);

                    var package = new SoftwarePackage
                    {
                        Name = moduleName == string.Empty ? exeFileName : moduleName,
                        InstallationPath = exeFile
                    };

                    _driverList.Add(package);
                }

                indexLastBlank = localServerValue.LastIndexOf(" ", StringComparison.Ordinal);

                if (indexLastBlank > -1)
                {
                    localServerValue = localServerValue.Substring(0, indexLastBlank);
                }
            } while (indexLastBlank != -1);
        }

        /// <summary>
        /// Opens the subkey, reads one value and closes it. Any exception is logged and null is
        /// returned, which makes the Try methods below report no candidate.
        /// </summary>
        private object? GetRegistryValue(IRegistryKey root, string subKeyPath, string valueName)
        {
            object returnValue = null;

            try
            {
                var openedSubKey = root.OpenSubKey(subKeyPath);
                returnValue = openedSubKey.GetValue(valueName);
                openedSubKey.Close();
            }
            catch (Exception ex)
            {
                _loggingChannel.LogException(() => "Registry Key: " + subKeyPath + " not found", ex);
            }

            return returnValue;
        }

        private bool TryCurrentUserEvowareRegistryKey(ref string path)
        {
            var regKeyValue = GetRegistryValue(_registryService.CurrentUser(), _evowareRegistryKey, _evowareData) as string;
            if (regKeyValue is not null)
            {
                path = regKeyValue;
                if (_directory.Exists(path))
                {
                    return true;
                }
            }

            return false;
        }

        private bool TryCurrentUserSoftwareExplorerShellRegistry(ref string path)
        {
            var regKeyValue = GetRegistryValue(_registryService.CurrentUser(), _softwareMicrosoftWindowsCurrentversionExplorerShellFolders, _appData) as string;

            if (regKeyValue is not null)
            {
                // Example: an AppData value of C:\Data gives C:\Data\GARLARIO\VisionX, and path is
                // set even when that directory turns out to be missing.
                path = regKeyValue + _garlarioVisionxRegistryPath;
                if (_directory.Exists(path))
                {
                    return true;
                }
            }

            return false;
        }

        private bool TryLocalMachineEvowareRegistryKey(ref string path)
        {
            var regKeyValue = GetRegistryValue(_registryService.LocalMachine(), _evowareRegistryKey, _evowareData) as string;

            if (regKeyValue is not null)
            {
                path = regKeyValue;
                if (_directory.Exists(path))
                {
                    return true;
                }
            }

            return false;
        }

        private bool TryLocalMachineExplorerShell(ref string path)
        {
            var regKeyValue = GetRegistryValue(_registryService.LocalMachine(), _softwareMicrosoftWindowsCurrentversionExplorerShellFolders,
                _commonAppData) as string;

            if (regKeyValue is not null)
            {
                path = regKeyValue + _garlarioVisionxRegistryPath;
                if (_directory.Exists(path))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
