using System;
using Garlario.CID.Base.Communication.Shared;

namespace Garlario.CID.Base.Communication.Port.WinUsb
{
    /// <summary>
    /// A USB port as the scanner sees it: its device path and the events raised when it opens or closes.
    /// </summary>
    public interface IWinUsb : IPort
    {
        string SystemPath { get; }

        event EventHandler PortOpened;

        event EventHandler PortClosed;
    }
}
