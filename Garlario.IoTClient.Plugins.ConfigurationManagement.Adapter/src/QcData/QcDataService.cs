/*
 * Publishes each pending QC XML file as a reporting message on the message bus and then moves it
 * into the archive directory. The repository provides both the file list and the archive path. A
 * file leaves its source folder only after its publish call returns without an exception.
 */
namespace Garlario.IoTClient.Plugins.ConfigurationManagement.Adapter.QcData
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Text;
    using Garlario.IoTClient.Common.Contracts;
    using Garlario.IoTClient.Common.Util.Wrappers;
    using Garlario.IoTClient.Plugins.ConfigurationManagement.Contracts;
    using Garlario.IoTClient.ReportingModule.Contracts;
    using Garlario.MAP.Contracts.Services.Logging;
    using MessageType = Garlario.IoTClient.ReportingModule.Contracts.MessageType;

    /// <summary>
    /// Creates message content and sends the sent message.
    /// </summary>
    public class QcDataService : IQcDataService
    {
        /// <summary>
        /// The Guid's default string starts with hex digits, so the prefix looks like
        /// "3f2a9-StatisticInfo1.xml".
        /// </summary>
        private const int ArchiveFileNameGuidLength = 5;

        private readonly IMessageBus _messageBus;
        private readonly IQcDataRepository _dataRepository;
        private readonly IFile _file;
        private readonly ILoggingChannel _loggingChannel;

        /// <summary>
        /// Initializes a new instance of the <see cref="QcDataService" /> class.
        /// </summary>
        /// <param name="messageBus">The message bus.</param>
        /// <param name="dataRepository">The data repository.</param>
        /// <param name="loggingChannelFactory">The logging channel factory.</param>
        /// <param name="file">The file wrapper.</param>
        public QcDataService(IMessageBus messageBus, IQcDataRepository dataRepository, ILoggingChannelFactory loggingChannelFactory, IFile file)
        {
            _messageBus = messageBus;
            _dataRepository = dataRepository;
            _file = file;
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(QcDataService));
        }

        /// <summary>
        /// Sends the sent message file and archives it.
        /// </summary>
        public void Send()
        {
            // Reading Files scans the source directories, so the list is fixed here for the whole
            // loop.
            var dataRepositoryFiles = _dataRepository.Files.ToList();

            // With no archive path nothing is sent and the files stay where they are.
            if (_dataRepository.Data?.ArchivePath == null)
            {
                return;
            }

            // The archive directory is created only when there is something to move.
            if (dataRepositoryFiles.Any() && !Directory.Exists(_dataRepository.Data.ArchivePath))
            {
                Directory.CreateDirectory(_dataRepository.Data.ArchivePath);
            }

            foreach (var dataRepositoryFile in dataRepositoryFiles)
            {
                var archiveFilePath = Path.Combine(_dataRepository.Data.ArchivePath, dataRepositoryFile.Name);
                // On a name clash in the archive, a short random prefix keeps the earlier archived
                // file from being overwritten.
                if (_file.Exists(archiveFilePath))
                {
                    archiveFilePath = Path.Combine(
                        _dataRepository.Data.ArchivePath,
                        Guid.NewGuid().ToString().AsSpan(0, ArchiveFileNameGuidLength).ToString() + "-" + dataRepositoryFile.Name);
                }

                // A failure for one file is logged and the loop goes on with the next. If the
                // publish works but the move fails, the file stays in place and is published again
                // on the next Send.
                try
                {
                    var xmlContent = File.ReadAllText(dataRepositoryFile.FullName);
                    // The file text is sent as UTF-8 bytes, tagged with the message type's name.
                    var payload = new ReportingPayload(Encoding.UTF8.GetBytes(xmlContent), MessageType.ProcessingModuleInstrumentPerformanceQualification.ToString(), 1);
                    var message = new ReportingMessage(
                        Guid.NewGuid(),
                        MessageType.ProcessingModuleInstrumentPerformanceQualification,
                        ContentType.Safe,
                        Priority.MediumPriority,
                        DateTimeOffset.UtcNow,
                        payload);

                    _messageBus.Publish("ReportingMessage", message);

                    _loggingChannel.Log(() => $"QC Data Sent : {dataRepositoryFile.Name}", Severity.Audit);

                    // The move comes last so that a failed read or publish leaves the file in
                    // place to be retried.
                    _file.FileMove(dataRepositoryFile.FullName, archiveFilePath);
                }
                catch (Exception exception)
                {
                    // The text names the move even when the read or publish step threw.
                    _loggingChannel.LogException(() => $"Cannot move {dataRepositoryFile.FullName} to {archiveFilePath}", exception);
                }
            }
        }
    }
}
