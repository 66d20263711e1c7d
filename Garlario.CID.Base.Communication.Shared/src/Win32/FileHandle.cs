using System;
using Microsoft.Win32.SafeHandles;

namespace Garlario.CID.Base.Communication.Shared.Win32
{
    /// <summary>
    /// Owns a kernel32 file handle returned by NativeMethods.CreateFile and closes it on release.
    /// </summary>
    public class FileHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public FileHandle()
            : base(true)
        {
        }

        protected override bool ReleaseHandle()
        {
            return NativeMethods.CloseHandle(handle);
        }
    }
}
