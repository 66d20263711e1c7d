using System.Collections.Generic;
using Garlario.CID.Base.Communication.Shared;

namespace Garlario.CID.Base.Communication.Port.WinUsb
{
  public partial class WinUsbPortScanner
  {
    /// <summary>
    /// True when both collections hold the same connection ids, in any order.
    /// </summary>
    private static bool CompareLists(ICollection<ConnectionId> first, ICollection<ConnectionId> second)
    {
      return new HashSet<ConnectionId>(first).SetEquals(second);
    }

    /// <summary>
    /// Ends the device-change listener and closes and releases every port the scanner opened.
    /// </summary>
    public void Dispose()
    {
      _usbPortListener?.Stop();
      lock (_instanceList)
      {
        foreach (IWinUsb port in _instanceList)
        {
          port.PortOpened -= OnPortStateChanged;
          port.PortClosed -= OnPortStateChanged;
          port.Close();
          port.Dispose();
        }
        _instanceList.Clear();
      }
    }
  }
}
