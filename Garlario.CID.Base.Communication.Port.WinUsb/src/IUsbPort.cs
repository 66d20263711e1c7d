using Garlario.CID.Base.Communication.Shared.Win32;

namespace Garlario.CID.Base.Communication.Port.WinUsb
{
    /// <summary>
    /// A WinUSB device file: the overlapped file I/O of IFile plus the pipe operations WinUsb needs.
    /// </summary>
    public interface IUsbPort : IFile
    {
        /// <summary>
        /// Binds WinUSB to the created file handle and finds the bulk in and out pipes.
        /// </summary>
        void Initialize();

        void ResetIn();

        void ResetOut();

        void AbortIn();

        /// <summary>
        /// Writes synchronously to the out pipe and returns the number of bytes written.
        /// </summary>
        uint Write2(FileData data);
    }
}
