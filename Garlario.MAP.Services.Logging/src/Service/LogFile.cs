/*
 * Writes one XML log file onto a given stream. Construction writes an XML declaration and a root
 * element carrying the application identity; each entry is then written as passed in, and Dispose
 * writes the closing root tag. Entries are flushed one at a time, so a file that is cut short
 * still holds everything written so far, and LogFileHousekeeper later completes it. Size counts
 * only the entries' characters, not the header.
 */
using System;
using System.IO;
using static Garlario.MAP.Services.Logging.LoggingConfiguration;

namespace Garlario.MAP.Services.Logging.Service
{
    internal class LogFile : IDisposable
    {
        internal const string ROOT_NAME = "xmllog";
        public int Size { get; private set; }

        private StreamWriter _writer;

        public LogFile(Stream stream, LoggingConfiguration loggingConfiguration)
        {
            Size = 0;

            _writer = new StreamWriter(stream);
            AddOpeningLogTag(loggingConfiguration);
        }

        public void Dispose()
        {
            if (_writer == null)
            {
                return;
            }

            // If the stream can no longer be written, the closing tag is skipped and the file is
            // left without it. Because the writer is cleared afterwards, a second Dispose returns
            // early.
            if (_writer.BaseStream.CanWrite)
            {
                AddClosingLogTag();
            }

            _writer.Dispose();
            _writer = null;
        }

        public void AddLogEntry(string logEntry)
        {
            _writer.Write(RemoveUnsupportedChars(logEntry));
            _writer.Flush();

            // Counts the entry's characters; replacing NUL with a space keeps the length the same.
            // LogFileStream compares this running total with MaximumFileSizeInBytes.
            Size += logEntry.Length;
        }

        private void AddOpeningLogTag(LoggingConfiguration loggingConfiguration)
        {
            _writer.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>");
            var element = CreateOpeningLogTag(loggingConfiguration);
            _writer.WriteLine(element);
            _writer.Flush();
        }

        private void AddClosingLogTag()
        {
            _writer.WriteLine($"</{ROOT_NAME}>");
            _writer.Flush();
        }

        private static string RemoveUnsupportedChars(string text)
        {
            return text.Replace('\0', ' '); // \0 is not a valid XML element character
        }

        private static string CreateOpeningLogTag(LoggingConfiguration loggingConfiguration)
        {
            var serial = FormatAsAttribute("serialnumber", loggingConfiguration.ApplicationSerialNumber);
            // The xsdversion attribute always carries the "Unknown" text, not a configured value.
            var xsdVersion = FormatAsAttribute("xsdversion", UnknownApplicationSerialNumber);
            var appVersion = FormatAsAttribute("softwareversion", loggingConfiguration.ApplicationVersion);
            var appName = FormatAsAttribute("softwarename", loggingConfiguration.ApplicationName);
            return $"<{ROOT_NAME} {serial} {xsdVersion} {appName} {appVersion}>";
        }

        private static string FormatAsAttribute(string key, string value)
        {
            // A null or empty value becomes "Unknown", so every header attribute has content.
            return key + "=\"" + (string.IsNullOrEmpty(value) ? UnknownApplicationSerialNumber : value) + "\"";
        }
    }
}
