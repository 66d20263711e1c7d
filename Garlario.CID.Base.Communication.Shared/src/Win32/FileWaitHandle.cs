/*
 * Exposes a raw native event handle as a WaitHandle for WaitOne or WaitAny; forceFinalization is
 * passed as SafeWaitHandle's ownsHandle, so when true the handle is closed on release.
 */
using Microsoft.Win32.SafeHandles;
using System.Threading;
using System;

namespace Garlario.CID.Base.Communication.Shared.Win32
{
    public class FileWaitHandle : WaitHandle
    {
        public FileWaitHandle(IntPtr eventHandle, bool forceFinalization)
            : this(new SafeWaitHandle(eventHandle, forceFinalization))
        {
        }

        public FileWaitHandle(SafeWaitHandle safeWaitHandle)
        {
            SafeWaitHandle = safeWaitHandle;
        }
    }
}
