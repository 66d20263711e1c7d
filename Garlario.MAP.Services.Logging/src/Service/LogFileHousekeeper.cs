/*
 * Finishes log files left over from an earlier run. Every unzipped log file in the data store,
 * except the one currently being written, gets a closing root tag if it lacks one and is then
 * handed to the log file signer. Each file is handled on its own, so a failure on one is reported
 * to the event log and the remaining files are still processed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Garlario.MAP.Common.Units.Guards;
using Garlario.MAP.Contracts.Services.DataStore;
using Garlario.MAP.Services.Logging.Service.Signing;

namespace Garlario.MAP.Services.Logging.Service
{
    /// <summary>
    /// Picks up unzipped files from where they have been left and zips them.
    /// </summary>
    internal class LogFileHousekeeper
    {
        private readonly IDataStore _dataStore;
        private readonly ILogFileSigner _logFileSigner;
        private readonly string _xmlEndTag;

        public LogFileHousekeeper([NotNull] IDataStore dataStore, [NotNull] ILogFileSigner logFileSigner)
        {
            PreCondition.AssertNotNull(dataStore, nameof(dataStore));
            PreCondition.AssertNotNull(logFileSigner, nameof(logFileSigner));

            _dataStore = dataStore;
            _logFileSigner = logFileSigner;
            _xmlEndTag = $"</{LogFile.ROOT_NAME}>";
        }

        /// <summary>
        /// currentFilename must name the file that the active LogFileStream holds open; otherwise
        /// that file would be tagged and enqueued while still in use.
        /// </summary>
        public void CleanupOldUnzippedLogFiles(string currentFilename)
        {
            var unzippedLogFiles = GetOldUnzippedLogFiles(currentFilename);
            foreach (var unzippedLogFile in unzippedLogFiles)
            {
                try
                {
                    RepairIfNecessary(unzippedLogFile);
                    ZipFile(unzippedLogFile);
                }
                catch (Exception e)
                {
                    EventLogWriter.WriteException("Exception while finalizing file " + unzippedLogFile, e);
                }
            }
        }

        private IEnumerable<string> GetOldUnzippedLogFiles(string currentFilename)
        {
            return _dataStore.GetNames(typeof(LogFile)).Where(f => f.EndsWith(FilenameProvider.FileExtensions.UnzippedLog) && f != currentFilename);
        }

        private void RepairIfNecessary(string unzippedLogFile)
        {
            if (HasNoEndTag(unzippedLogFile))
            {
                AddMissingEndTag(unzippedLogFile);
            }
        }

        private bool HasNoEndTag(string unzippedLogFile)
        {
            using var reader = new StreamReader(_dataStore.OpenToRead(unzippedLogFile, typeof(LogFile)));
            var content = reader.ReadToEnd();
            // LogFile writes the tag with WriteLine, so a cleanly closed file ends with the tag
            // followed by a newline. Both endings count as complete. The whole file is read into
            // memory for this check.
            return !content.EndsWith(_xmlEndTag) && !content.EndsWith(_xmlEndTag + Environment.NewLine);
        }

        private void AddMissingEndTag(string unzippedLogFile)
        {
            // Writes the tag to the stream the data store opens for writing this file, so where
            // the tag lands depends on that stream's position.
            using var writer = new StreamWriter(_dataStore.OpenToWrite(unzippedLogFile, typeof(LogFile)));
            writer.WriteLine(_xmlEndTag);
        }

        private void ZipFile(string unzippedLogFile)
        {
            // Hands the file to the signer's queue, the same call LogFileStream makes when it
            // closes a file.
            _logFileSigner.EnqueueLogFile(unzippedLogFile);
        }
    }
}
