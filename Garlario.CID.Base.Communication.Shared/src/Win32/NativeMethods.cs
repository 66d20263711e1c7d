/*
 * Declares the kernel32 calls for overlapped file I/O on a device path: CreateFile yields an owned
 * FileHandle, reads and writes are queued against a NativeOverlapped, and GetOverlappedResult
 * collects their outcome.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace Garlario.CID.Base.Communication.Shared.Win32
{
    /// <summary>
    /// The kernel32 functions File uses for overlapped file I/O (Windows only).
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// FileOptions.Asynchronous maps to FILE_FLAG_OVERLAPPED; on failure the handle is invalid
        /// and the cause is read through Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "CreateFileW", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern FileHandle CreateFile(string fileName, FileAccess desiredAccess, FileShare shareMode, IntPtr securityAttributes,
            FileMode creationDisposition, FileOptions flagsAndAttributes, IntPtr templateFile);

        /// <summary>
        /// A false return with ERROR_IO_PENDING (997) means queued, not failed.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern unsafe bool ReadFile(FileHandle file, byte[] buffer, uint numberOfBytesToRead, out uint numberOfBytesRead,
            NativeOverlapped* overlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern unsafe bool WriteFile(FileHandle file, byte[] buffer, uint numberOfBytesToWrite, out uint numberOfBytesWritten,
            NativeOverlapped* overlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern unsafe bool GetOverlappedResult(FileHandle file, NativeOverlapped* overlapped, out uint numberOfBytesTransferred,
            bool wait);

        /// <summary>
        /// Cancels only I/O issued by the calling thread.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool CancelIo(FileHandle file);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool FlushFileBuffers(FileHandle file);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool CloseHandle(IntPtr handle);

        /// <summary>
        /// Returns a null pointer on failure; the event serves as the overlapped completion signal.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "CreateEventW", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern IntPtr CreateEvent(IntPtr eventAttributes, bool manualReset, bool initialState, string name);
    }
}
