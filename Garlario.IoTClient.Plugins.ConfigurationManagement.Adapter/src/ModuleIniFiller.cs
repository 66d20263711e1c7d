/*
 * Looks up a driver's module name in an ini file found from its executable path. The ini next to
 * the executable, with the same path and an .ini extension, is tried first and may point elsewhere
 * through General/RedirectConfigurationFile. Otherwise the file named after the executable in the
 * given ini directory is used. The name is the Module/Module value of whichever ini exists; on
 * failure the method logs and returns what it has.
 */
using System;
using System.IO;
using Garlario.IoTClient.Common.Util.Wrappers;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoTClient.Plugins.ConfigurationManagement.Adapter
{
    internal class ModuleIniFiller : IModuleIniFiller
    {
        private readonly IFile _file;
        private readonly ILoggingChannel _loggingChannel;
        private readonly IW32Tools _w32Tools;

        public ModuleIniFiller(
            ILoggingChannelFactory loggingChannelFactory,
            IFile file,
            IW32Tools w32Tools)
        {
            _file = file;
            _w32Tools = w32Tools;

            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(ModuleIniFiller));
        }

        public string FillModuleIni(string exeFile, string iniPath)
        {
            var existsIni = false;
            var moduleName = string.Empty;

            try
            {
                // new FileInfo throws for an empty or malformed path, which the catch turns into
                // an empty result. Example: C:\D\drv.exe gives the sibling C:\D\drv.ini, and a
                // file without an extension just gets .ini appended.
                var fileInfo = new FileInfo(exeFile);

                // exe file path with ini extension
                var iniFile = fileInfo.FullName[..(fileInfo.FullName.Length - fileInfo.Extension.Length)] + ".ini";

                if (_file.Exists(iniFile))
                {
                    moduleName = _w32Tools.GetString("General", "RedirectConfigurationFile", "", iniFile);

                    // A non-blank redirect value replaces the sibling path and must itself exist
                    // to be used.
                    if (!string.IsNullOrWhiteSpace(moduleName))
                    {
                        iniFile = moduleName;
                    }

                    if (_file.Exists(iniFile))
                    {
                        existsIni = true;
                    }
                }

                // iniPath in the registry with exe file name with ini extension
                if (!existsIni)
                {
                    // Example: iniPath C:\Ini and drv.exe give C:\Ini\drv.ini.
                    iniFile = iniPath + @"\" + fileInfo.Name[..(fileInfo.Name.Length - fileInfo.Extension.Length)] + ".ini";
                    if (_file.Exists(iniFile))
                    {
                        existsIni = true;
                    }
                }

                if (!existsIni)
                {
                    return moduleName;
                }

                // if all good read value
                moduleName = _w32Tools.GetString("Module", "Module", "", iniFile);
            }
            catch (Exception ex)
            {
                _loggingChannel.LogException(() => $"Driver with {exeFile} with iniPath: {iniPath} Module name couldn't be read", ex);
            }

            return moduleName;
        }
    }
}
