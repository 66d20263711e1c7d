/*
 * Finds the most recently written instrument configuration file for this instrument.
 * GetConfigFilesInformation lists the files in the folder given by FileNameConstraints whose names
 * pass its check, together with their last write times. GetNewestInstrumentConfigFilePath sorts
 * them newest first and returns the first whose full path contains the serial number. A missing
 * folder or a read error is logged and leads to an empty string.
 */
namespace Garlario.IoTClient.Plugins.ConfigurationManagement.FluentEvo.Senders
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    using Garlario.IoTClient.Common.Util.Wrappers;
    using Garlario.IoTClient.Plugins.ConfigurationManagement.Contracts;

    using Garlario.MAP.Contracts.Services.Logging;

    internal class InstrumentConfigurationFileChecker : IInstrumentConfigurationFileChecker
    {
        private readonly IFile _file;
        private readonly IDirectory _directory;
        private readonly ILoggingChannel _loggingChannel;
        private readonly string _instrumentSerialNumber;
        private const string ConfigPath = @"Garlario\VisionX\InstrumentConfigurations";

        /// <summary>
        /// Settable, so the folder and name rule can be replaced. By default a name must end in
        /// .config, contain GARLARIO, and contain FLUENT or MYRIUS, as in
        /// GARLARIO_MYRIUS_42.config.
        /// </summary>
        internal IFileNameConstraints FileNameConstraints { get; set; } = new
            FileNameConstraints(
                Path.Combine(
                    Environment.GetFolderPath(Environment
                        .SpecialFolder.CommonApplicationData), ConfigPath),
                "config",
                new List<string> { "GARLARIO" },
                new List<string> { "FLUENT", "MYRIUS" });

        public InstrumentConfigurationFileChecker(
            IConfigurationManagementRepository configurationManagementRepository,
            IFile file,
            IDirectory directory,
            ILoggingChannelFactory loggingChannelFactory)
        {
            // The serial number is read once here, so this singleton never sees later changes to
            // the repository's InstrumentId.
            _instrumentSerialNumber = configurationManagementRepository.InstrumentId.SerialNumber;
            _file = file;
            _directory = directory;
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(InstrumentConfigurationFileChecker));
        }

        public string GetNewestInstrumentConfigFilePath()
        {
            foreach (var configFile in GetConfigFilesInformation().OrderByDescending(f => f.Value).ToList())
            {
                // The test is on the whole path, folder included. For example, with serial 42 and
                // two files containing 42 written at 09:00 and 10:00, the 10:00 file is returned.
                if (configFile.Key.Contains(_instrumentSerialNumber, StringComparison.InvariantCulture))
                {
                    return configFile.Key;
                }
            }

            return string.Empty;
        }

        private Dictionary<string, DateTime> GetConfigFilesInformation()
        {
            var configFiles = new Dictionary<string, DateTime>();
            if (!_directory.Exists(FileNameConstraints.FilePath))
            {
                _loggingChannel.Log(
                    () => $"Directory not found {FileNameConstraints.FilePath}",
                    Severity.Error);
                return configFiles;
            }

            try
            {
                foreach (var path in Directory
                             .EnumerateFiles(FileNameConstraints.FilePath)
                             .Select(path => new { path, fileName = Path.GetFileName(path) })
                             .Where(f => FileNameConstraints.Check(f.fileName))
                             .Select(f => f.path))
                {
                    // An exception partway through keeps the entries added so far, and those are
                    // returned.
                    configFiles.Add(path, _file.GetLastWriteTime(path));
                }
            }
            catch (Exception e)
            {
                _loggingChannel.LogException(() => "File couldn't be read.", e);
            }

            return configFiles;
        }
    }
}
