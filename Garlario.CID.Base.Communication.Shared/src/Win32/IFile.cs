using System;
using System.IO;

namespace Garlario.CID.Base.Communication.Shared.Win32
{
    /// <summary>
    /// The IFile interface defines all methods and properties needed for communicating with a file by overlapped read/write operations.
    /// - All write calls will wait for completion of current output to deliver a third-party exclusive throughput per file instance
    /// - Write and read calls on current file handle are possible at the same time
    /// - A read call is returning last received data if no other communication is taken place inbetween,
    /// - or waiting for the next input, if the last read operation was overlapped.
    /// </summary>
    public interface IFile : IDisposable
    {
        /// <summary>
        /// Gets a value indicating whether overlapped read/write operations are available.
        /// </summary>
        bool Overlapped { get; }

        /// <summary>
        /// Gets or sets the write rate.
        /// </summary>
        int WriteRate { get; set; }

        /// <summary>
        /// Gets the time in ms the traffic manager blocked the communication.
        /// </summary>
        uint TrafficDelay { get; }

        /// <summary>
        /// Gets the total number of bytes written.
        /// </summary>
        uint CurrentWriteSum { get; }

        /// <summary>
        /// Gets the total number of bytes read.
        /// </summary>
        uint CurrentReadSum { get; }

        /// <summary>
        /// Gets a string that describes the file.
        /// </summary>
        string FileName { get; }

        void Create(FileAccess desiredAccess, FileShare shareMode, FileMode creationDisposition);

        void CreateEX(FileAccess desiredAccess, FileShare shareMode, IntPtr securityAttributes, FileMode creationDisposition, FileOptions options, IntPtr templateFileHandle);

        /// <summary>
        /// May return the buffer filled by the previous call rather than data read now.
        /// </summary>
        FileData Read();

        /// <summary>
        /// Returns the byte count finished so far, which may belong to the previous write.
        /// </summary>
        uint Write(FileData fileData);

        void Flush();

        void Cancel();

        void Close();
    }
}
