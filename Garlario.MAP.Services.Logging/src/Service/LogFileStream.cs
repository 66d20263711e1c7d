/*
 * Keeps one log file open at a time and rolls over to a new file once the current file's counted
 * size reaches the configured maximum. The first file is created in the constructor. Each closed
 * file is passed to the signer right after its closing tag is written. After Dispose, or if
 * creating the next file fails, there is no current file and further entries are dropped without
 * notice.
 */
using System;
using Garlario.MAP.Contracts.Services.DataStore;
using Garlario.MAP.Services.Logging.Service.Signing;

namespace Garlario.MAP.Services.Logging.Service
{
    internal class LogFileStream : IDisposable
    {
        private readonly LoggingConfiguration _configuration;
        private readonly IDataStore _dataStore;
        private readonly FilenameProvider _filenameProvider;
        private readonly ILogFileSigner _signer;
        private LogFile _currentLogFile;

        public string CurrentFilename { get; private set; }

        public LogFileStream(IDataStore dataStore, FilenameProvider filenameProvider, ILogFileSigner signer, LoggingConfiguration configuration)
        {
            _filenameProvider = filenameProvider;
            _signer = signer;
            _configuration = configuration;
            _dataStore = dataStore;

            CreateNewFile();
        }

        public void Dispose()
        {
            if (_currentLogFile == null)
            {
                return;
            }

            CloseCurrentLogFile();
        }

        public void WriteLogEntry(string logEntry)
        {
            if (_currentLogFile == null)
            {
                return;
            }

            _currentLogFile.AddLogEntry(logEntry);
            // Rollover happens after writing, so a file can exceed the limit by up to one entry.
            // Example: with the 9,437,184 limit and 9,437,000 characters already written, a
            // 1,000-character entry is still added, and only then does the stream switch files.
            if (_currentLogFile.Size >= _configuration.MaximumFileSizeInBytes)
            {
                CloseCurrentLogFile();
                CreateNewFile();
            }
        }

        private void CreateNewFile()
        {
            CurrentFilename = _filenameProvider.CreateNewFilename();
            _currentLogFile = new LogFile(_dataStore.OpenToWrite(CurrentFilename, typeof(LogFile)), _configuration);
        }

        private void CloseCurrentLogFile()
        {
            // Disposing writes the closing tag first, so the signer only receives completed files.
            _currentLogFile.Dispose();
            _signer.EnqueueLogFile(CurrentFilename);
            _currentLogFile = null;
        }
    }
}
