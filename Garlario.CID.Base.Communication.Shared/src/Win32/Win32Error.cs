/*
 * Win32 error codes that File compares with Marshal.GetLastWin32Error: IoPending marks an
 * overlapped call still running, while MoreData and HandleEof let Read return data instead of
 * throwing.
 */
using System.Diagnostics.CodeAnalysis;

namespace Garlario.CID.Base.Communication.Shared.Win32
{
    [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1602:EnumerationItemsMustBeDocumented", Justification = "Documentation in MSDN")]
    [SuppressMessage("StyleCop.CSharp.OrderingRules", "SA1201:ElementsMustAppearInTheCorrectOrder", Justification = "IoAborted is more important")]
    public enum Win32Error : long
    {
        InvalidFunction = 0x01,
        AccessDenied = 0x05,
        HandleEof = 0x26,
        BrokenPipe = 0x6d,
        PipeBusy = 0xe7,
        MoreData = 0xea,
        PipeConnected = 0x217,
        PipeListening = 0x218,

        IoAborted = 995,
        IoPending = 997,
    }
}
