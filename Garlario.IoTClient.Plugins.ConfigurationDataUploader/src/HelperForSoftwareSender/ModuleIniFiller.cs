/*
 * Finds the module name for a driver executable by reading the Module key in the Module section of
 * an INI file. It looks for an INI next to the executable, which may redirect to another file, and
 * falls back to a same-named INI in the given directory. It returns an empty string when no INI
 * exists.
 */
using Garlario.IoTClient.Common.Contracts;
using Garlario.IoTClient.Common.Util.Wrappers;
using Garlario.IoTClient.Plugins.ConfigurationDataUploader.Contracts;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoTClient.Plugins.ConfigurationDataUploader.HelperForSoftwareSender;

internal class ModuleIniFiller : IModuleIniFiller
{
    private readonly IFile _file;
    private readonly IW32Tools _w32Tools;
    private readonly ILoggingChannel _loggingChannel;

    public ModuleIniFiller(ILoggingChannelFactory loggingChannelFactory, IFile file, IW32Tools w32Tools)
    {
        _file = file;
        _w32Tools = w32Tools;
        _loggingChannel = loggingChannelFactory.CreateChannel(typeof(ModuleIniFiller));
    }


    public string FillModuleIni(string exeFile, string iniPath)
    {
        var found = false;
        string name = string.Empty;

        try
        {
            var fileInfo = new FileInfo(exeFile);
            // Swaps the extension for .ini, so C:\d\drv.exe gives C:\d\drv.ini. An executable
            // without an extension simply gets .ini appended.
            var ini = fileInfo.FullName[..^fileInfo.Extension.Length] + ".ini";
            if (_file.Exists(ini))
            {
                // if an own the ini file exists, look for the name in there
                name = _w32Tools.GetString("General", "RedirectConfigurationFile", "", ini);
                // A blank redirect keeps the local INI. A non-blank one replaces it, and the
                // replacement must itself exist.
                if (!string.IsNullOrWhiteSpace(name))
                {
                    ini = name;
                }

                if (_file.Exists(ini))
                {
                    found = true;
                }
            }

            if (!found)
            {
                // still not found? Then use the default ini path (if present)
                ini = iniPath + "\\" + fileInfo.Name[..^fileInfo.Extension.Length] + ".ini";
                // Reached when neither the local INI nor its redirect target exists, for example
                // iniPath\drv.ini for drv.exe.
                if (_file.Exists(ini))
                {
                    found = true;
                }
            }

            // not found anywhere? Give up, and return the default (empty string)
            if (!found)
            {
                return string.Empty;
            }

            // Reads from whichever INI was found. An empty result makes DriverManager fall back to
            // the file name.
            name = _w32Tools.GetString("Module", "Module", "", ini);
        }
        catch (System.Exception e)
        {
            // Failures such as an unreadable INI are logged rather than thrown, so the driver scan
            // carries on.
            _loggingChannel.LogException(() => $"Driver with {exeFile} with iniPath: {iniPath} Module name couldn't be read", e);
        }

        return name;
    }
}
