/*
 * Signs and zips finished log files on a queue thread, so callers of EnqueueLogFile return at
 * once. For each name, the file is read once to compute signature values, which are serialized as
 * XML. It is then read again into a zip archive together with that signature, and the original is
 * deleted only after both steps succeed. Failures are written to the event log, and the unzipped
 * file stays in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Serialization;
using Garlario.MAP.Contracts.Services.Cryptography;
using Garlario.MAP.Contracts.Services.DataStore;
using Garlario.MAP.Services.Logging.Service.Queueing;

namespace Garlario.MAP.Services.Logging.Service.Signing
{
    /// <summary>
    ///     Enqueues log files that should be signed and compressed in an own thread.
    /// </summary>
    internal class LogFileSigner : ILogFileSigner
    {
        private readonly SynchronisedQueue<string> _inputQueue;
        private readonly IDataStore _dataStore;
        private readonly ISigningService _signingService;
        private readonly IKeyGenerator _keyGenerator;
        private readonly XmlSerializer _serializer;

        public LogFileSigner(IDataStore dataStore, ISigningService signingService, IKeyGenerator keyGenerator)
        {
            _dataStore = dataStore;
            _signingService = signingService;
            _keyGenerator = keyGenerator;
            // Files are processed one at a time, in the order they were enqueued.
            _inputQueue = new SynchronisedQueue<string>(SignAndCompressFile);
            _serializer = new XmlSerializer(typeof(SignatureMetadata));
        }

        /// <inheritdoc />
        public void Dispose() => _inputQueue.Dispose();

        /// <inheritdoc />
        public void EnqueueLogFile(string filename) => _inputQueue.Add(filename);

        private void SignAndCompressFile(string logFileName)
        {
            // Null names and files that no longer exist, such as a name enqueued twice, are
            // skipped without error.
            if (logFileName == null || !_dataStore.DoesNameExist(logFileName, typeof(LogFile)))
            {
                return;
            }

            try
            {
                using (var signStream = Sign(logFileName))
                {
                    Compress(logFileName, signStream);

                    _dataStore.Delete(logFileName, typeof(LogFile));
                }
            }
            catch (Exception exception)
            {
                EventLogWriter.WriteException(
                    $"Error while signing / compressing the log file '{logFileName}'.",
                    exception);
            }
        }

        private Stream Sign(string logFileName)
        {
            var signatureValues = new Dictionary<string, string>();
            using (var logStream = _dataStore.OpenToRead(logFileName, typeof(LogFile)))
            {
                // The signing service fills signatureValues using the stored key and the current
                // user name.
                var key = _keyGenerator.GetOrCreateStoredKey();
                _signingService.Sign(logStream, signatureValues, key, Environment.UserName);
            }

            var signStream = new MemoryStream();
            var signatureMetadata = new SignatureMetadata
            {
                SignItems = signatureValues.Select(kv => new SignItem { key = kv.Key, value = kv.Value}).ToList()
            };
            _serializer.Serialize(signStream, signatureMetadata);
            // Rewinding is needed, or the later copy into the archive would start at the end and
            // write an empty signature entry.
            signStream.Position = 0;

            return signStream;
        }

        private void Compress(string logFileName, Stream signStream)
        {
            // The archive name is the log name with the unzipped-log extension swapped for the
            // zipped one.
            var zipLogFileName = logFileName.Replace(FilenameProvider.FileExtensions.UnzippedLog, FilenameProvider.FileExtensions.ZippedLog);

            using (var zipStream = _dataStore.OpenToWrite(zipLogFileName, typeof(LogFile)))
            using (var zipArchive = new ZipArchive(zipStream, ZipArchiveMode.Create, true))
            {
                AddLogToArchive(logFileName, zipArchive);

                AddSignatureToArchive(signStream, logFileName, zipArchive);
            }
        }

        private void AddLogToArchive(string logFileName, ZipArchive zipArchive)
        {
            // The entry is named after the log file itself.
            using (var zipMemberLog = zipArchive.CreateEntry(logFileName).Open())
            {
                using (var logStream = _dataStore.OpenToRead(logFileName, typeof(LogFile)))
                {
                    logStream.CopyTo(zipMemberLog);
                }
            }
        }

        private void AddSignatureToArchive(Stream stream, string logFileName, ZipArchive zipArchive)
        {
            // The signature entry uses the log name with the signature-file extension.
            var signatureMetadataName = logFileName.Replace(FilenameProvider.FileExtensions.UnzippedLog, FilenameProvider.FileExtensions.SignatureFile);
            using (var zipMemberSign = zipArchive.CreateEntry(signatureMetadataName).Open())
            {
                stream.CopyTo(zipMemberSign);
            }
        }
    }
}
