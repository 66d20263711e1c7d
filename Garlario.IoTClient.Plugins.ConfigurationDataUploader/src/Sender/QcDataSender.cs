/*
 * Publishes QC data files as reporting messages on the message bus and moves each published file
 * into an archive folder. The source folder comes from an optional JSON config file, which is read
 * once in the constructor. When that is not set, the platform's default QC data path is used
 * instead. Each file is read as text, wrapped in a low-priority QcData message, published, and
 * then moved.
 */
using System.Text;
using System.Text.Json;
using Garlario.IoTClient.Common.Contracts;
using Garlario.IoTClient.Plugins.ConfigurationDataUploader.Contracts;
using Garlario.IoTClient.Plugins.ConfigurationDataUploader.DTO;
using Garlario.IoTClient.ReportingModule.Contracts;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoTClient.Plugins.ConfigurationDataUploader.Sender;

internal class QcDataSender : IQcDataSender
{
    private readonly ILoggingChannel _loggingChannel;
    private readonly IMessageBus _messageBus;
    private readonly IDefaultPaths _defaultPaths;
    /// <summary>
    /// Number of GUID characters used as a prefix when an archived file of the same name already
    /// exists.
    /// </summary>
    private const int ArchiveFileNameGuidLength = 5;
    private readonly ConfigFiles? _optionalConfigFilePaths;

    public QcDataSender(ILoggingChannelFactory loggingChannelFactory, IMessageBus messageBus, IDefaultPaths defaultPaths)
    {
        _loggingChannel = loggingChannelFactory.CreateChannel(typeof(QcDataSender));
        _messageBus = messageBus;
        _defaultPaths = defaultPaths;
        // Loaded only at construction, so later edits to the optional file take effect only in a
        // new instance.
        _optionalConfigFilePaths = LoadOptionalConfigFile();
    }

    /// <summary>
    /// Sending QcData files over bus and moving them to the archive
    /// </summary>
    public void Send(PlatformTypes platformType)
    {
        FileInfo[] filesToProcess = GetFilesToProcess(platformType);
        if (filesToProcess.Length == 0)
        {
            _loggingChannel.Log(() => "No QcData files to process found. Upload Of QcData not possible.", Severity.Info);
            return;
        }

        // Created on first use; CreateDirectory also creates any missing parent folders.
        var posArchivePath = _defaultPaths.QcDataArchivePath;
        if (!Directory.Exists(posArchivePath))
        {
            Directory.CreateDirectory(posArchivePath);
            _loggingChannel.Log(() => "QcData archive created successfully.", Severity.Info);
        }

        foreach (FileInfo fileToProcess in filesToProcess)
        {
            var archiveFilePath = Path.Combine(posArchivePath, fileToProcess.Name);
            if (File.Exists(archiveFilePath))
            {
                // For example, run.csv becomes 3f2a1-run.csv, using the first five characters of a
                // new GUID. Only one collision check is made.
                archiveFilePath = Path.Combine(posArchivePath,
                    $"{Guid.NewGuid().ToString().AsSpan(0, ArchiveFileNameGuidLength)}-{fileToProcess.Name}");
            }

            try
            {
                // The text is re-encoded as UTF-8 bytes for the payload.
                var data = File.ReadAllText(fileToProcess.FullName);

                var reportingTelemetry = new ReportingPayload(Encoding.UTF8.GetBytes(data), MessageType.QcData.ToString(), version: 1);
                var telemetry = new ReportingMessage(Guid.NewGuid(), MessageType.QcData, ContentType.Application, Priority.Low, DateTimeOffset.UtcNow, reportingTelemetry);

                _messageBus.Publish("ReportingMessage", telemetry);

                _loggingChannel.Log(() => "QC Data published to bus : " + fileToProcess.Name, Severity.Warning);
                // Moving after publishing leaves a file in place when publishing or moving fails,
                // so the next Send picks it up again.
                File.Move(fileToProcess.FullName, archiveFilePath);
            }
            catch (System.Exception exc)
            {
                // Caught per file, so one failure does not stop the remaining files.
                _loggingChannel.LogException(() => $"Cannot move {fileToProcess.FullName} to {archiveFilePath}", exc);
            }
        }
    }

    private FileInfo[] GetFilesToProcess(PlatformTypes platformType)
    {
        // A configured folder that exists wins even for platform Other. A configured folder that
        // does not exist falls through to the default path.
        if (_optionalConfigFilePaths != null && !string.IsNullOrEmpty(_optionalConfigFilePaths.QcDataFilePath))
        {
            DirectoryInfo posDataDirectoryFromConfig = new DirectoryInfo(_optionalConfigFilePaths.QcDataFilePath);

            if (posDataDirectoryFromConfig.Exists)
            {
                // Returns every file in the top level of the folder, whatever its extension;
                // subfolders are not searched.
                return posDataDirectoryFromConfig.GetFiles();
            }

            _loggingChannel.Log(() => "Given QcData folder path does not exist.", Severity.Info);
        }

        // Without a configured folder, platform Other has no default QC data location.
        if (platformType == PlatformTypes.Other)
        {
            _loggingChannel.Log(() => $"No QcData for platform type '{PlatformTypes.Other}'.", Severity.Info);
            return Array.Empty<FileInfo>();
        }

        var qcDataDirectoryPath = _defaultPaths.QcDataPath;

        if (string.IsNullOrWhiteSpace(qcDataDirectoryPath))
        {
            _loggingChannel.Log(() => "QC Data Path is not configured.", Severity.Info);
            return Array.Empty<FileInfo>();
        }

        DirectoryInfo qcDataDirectory = new DirectoryInfo(qcDataDirectoryPath);

        if (!qcDataDirectory.Exists)
        {
            _loggingChannel.Log(() => $"QC Data Path '{qcDataDirectory.FullName}' does not exist.", Severity.Info);
            return Array.Empty<FileInfo>();
        }

        return qcDataDirectory.GetFiles();
    }

    /// <summary>
    /// A missing file, unreadable JSON or any other error gives null, which means only the default
    /// path is used.
    /// </summary>
    private ConfigFiles? LoadOptionalConfigFile()
    {
        try
        {
            string path = _defaultPaths.OptionalFilePath;

            if (!File.Exists(path))
            {
                return null;
            }

            var json = File.ReadAllText(path);
            var config = JsonSerializer.Deserialize<ConfigFiles>(json);

            return config;
        }
        catch (System.Exception ex)
        {
            _loggingChannel.LogException(() => "Exception during load of optional config file.", ex);
            return null;
        }
    }
}
