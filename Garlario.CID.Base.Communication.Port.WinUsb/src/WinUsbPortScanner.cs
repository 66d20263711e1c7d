/*
 * Keeps one WinUsb port for each attached device that matches the Garlario interface GUID, and
 * reports arrivals and removals to a single IPortListener. Start launches a background thread that
 * scans once and then runs a UsbPortListener that calls ScanDevices again when devices change;
 * ports also trigger a rescan when they open or close. Each scan builds a ConnectionId-to-path
 * table, closes and drops ports whose id has gone, opens ports for new ids, then replaces the
 * stored table. Ids for unknown paths are read from the device itself by GetIdFromPath.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Garlario.CID.API.Shared.Exceptions;
using Garlario.CID.Base.Communication.Port.WinUsb.Helper;
using Garlario.CID.Base.Communication.Shared;
using Garlario.CID.Base.Communication.Shared.Win32;
using Garlario.CID.Base.Communication.IcpProtocol;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.CID.Base.Communication.Port.WinUsb
{

  public partial class WinUsbPortScanner : IPortScanner
  {
    /// <summary>
    /// Device interface GUID used to enumerate devices here and to reset them from WinUsb.
    /// </summary>
    internal const string GarlarioDeviceGuidString = "3F42BA8C-BCA3-4333-9D25-EE57DB5E7B62";
    private readonly object _deviceScanSynchObject;
    private readonly object _listenerSynchObject;
    private IPortListener _portListener;
    private UsbPortListener _usbPortListener;
    /// <summary>
    /// Ports created by this scanner; every change to it is made under a lock on the list itself.
    /// </summary>
    private readonly List<IWinUsb> _instanceList;
    /// <summary>
    /// Id-to-path table from the last scan that changed something; it is replaced as a whole at the
    /// end of ScanDevices.
    /// </summary>
    private IDictionary<ConnectionId, string> _connectionIdSystemPathTable;
    private ILoggingChannelFactory _loggingChannelFactory;
    private ILoggingChannel _loggingChannel;
    public WinUsbPortScanner()
    {
      _deviceScanSynchObject = new object();
      _listenerSynchObject = new object();
      _connectionIdSystemPathTable = new Dictionary<ConnectionId, string>();
      _instanceList = new List<IWinUsb>();
    }

    public void Start(IPortListener portListener, ILoggingChannelFactory loggingChannelFactory)
    {
      _loggingChannelFactory = loggingChannelFactory;
      _loggingChannel = loggingChannelFactory.CreateChannel(GetType());
      lock (_listenerSynchObject)
        _portListener = portListener;
      ActivityId activityId = Activity.Current;
      // The thread performs the initial scan, so Start returns before any port is opened.
      new Thread(() => UsbPortListenerThreadMethod(activityId))
      {
        IsBackground = true,
        Name = "WinUsb Device Change Listener Thread"
      }.Start();
    }

    public void Stop(IPortListener portListener)
    {
      // A different listener is ignored, so only the one that started scanning can stop it.
      if (_portListener != portListener)
        return;
      lock (_listenerSynchObject)
      {
        _usbPortListener?.Stop();
        _portListener = null;
      }
    }

    private void UsbPortListenerThreadMethod(ActivityId activityId)
    {
      using (new ActivityBlock(activityId, "MAP Base - Communication - WinUsbDescriptor"))
      {
        ScanDevices();
        lock (_listenerSynchObject)
        {
          // If Stop ran during the first scan, no change listener is created.
          if (_portListener == null)
            return;
          _usbPortListener = new UsbPortListener(ScanDevices);
        }
        _usbPortListener.Run();
      }
    }


    private void ScanDevices()
    {
      // Scans from the listener thread and from port events are serialized on this lock; the lock
      // is reentrant for the same thread.
      lock (_deviceScanSynchObject)
      {
        Dictionary<ConnectionId, string> scannedIdSystemPathTable = new Dictionary<ConnectionId, string>();
        _loggingChannel.Log("Start scanning for USB devices.", Severity.Informational);
        foreach (string usbDeviceSystemPath in UsbPort.UsbDeviceInformation.GetDeviceList(GarlarioDeviceGuidString,
          _loggingChannelFactory))
        {
          ConnectionId connectionId;
          // Known paths keep their previous id and paths of existing ports reuse that port's id,
          // so only new paths are opened to read an id.
          if (_connectionIdSystemPathTable.Values.Contains(usbDeviceSystemPath))
          {
            connectionId = _connectionIdSystemPathTable.FirstOrDefault(x => x.Value == usbDeviceSystemPath).Key;
          }
          else
          {
            IWinUsb instance = _instanceList.FirstOrDefault(x => x.SystemPath == usbDeviceSystemPath);
            connectionId = instance != null ? instance.Id : GetIdFromPath(usbDeviceSystemPath);
          }
          // Paths whose id cannot be read are left out and so count as absent.
          if (connectionId != null)
            scannedIdSystemPathTable.Add(connectionId, usbDeviceSystemPath);
        }
        // When CompareLists finds no difference between the scanned and the known ids, the stored
        // table is kept and no port is touched.
        if (CompareLists(scannedIdSystemPathTable.Keys, _connectionIdSystemPathTable.Keys))
          return;
        foreach (ConnectionId id in _connectionIdSystemPathTable.Keys)
        {
          if (!scannedIdSystemPathTable.ContainsKey(id))
          {
            IWinUsb port = _instanceList.FirstOrDefault(x => Equals(x.Id, id));
            if (port != null)
            {
              _loggingChannel.Log("Closing disconnected USB port",
                x => x.Add("USBDeviceId", port.Id), Severity.Informational);
              // Close fires PortClosed, which would call ScanDevices again. The handlers are
              // removed before Close, so its own PortClosed does not start a rescan.
              port.PortOpened -= OnPortStateChanged;
              port.PortClosed -= OnPortStateChanged;
              port.Close();
              lock (_instanceList)
                _instanceList.Remove(port);
              // The listener hears of the loss only after the port is closed and removed.
              _portListener?.OnConnectionLost(port, id);
            }
          }
        }
        foreach (KeyValuePair<ConnectionId, string> keyValuePair in scannedIdSystemPathTable)
        {
          if (!_connectionIdSystemPathTable.ContainsKey(keyValuePair.Key))
          {
            WinUsb port = new WinUsb(keyValuePair.Key, keyValuePair.Value, _loggingChannelFactory);
            // Open runs before the handlers are attached, so this port's own PortOpened does not
            // start another scan; a PortException from Open leaves the scan before the port is
            // listed or the table is replaced.
            port.Open();
            port.PortOpened += OnPortStateChanged;
            port.PortClosed += OnPortStateChanged;
            lock (_instanceList)
              _instanceList.Add(port);
            _portListener?.OnNewConnection(port, keyValuePair.Key);
          }
        }
        // Replaced only after all closes and opens have run.
        _connectionIdSystemPathTable = scannedIdSystemPathTable;
      }
    }

    /// <summary>
    /// Opens the device and builds a ConnectionId from its manufacturer, product, product id and
    /// the serial part of the path. Returns null if the device cannot be created, the path has
    /// fewer than three '#'-separated parts, or reading keeps failing.
    /// </summary>
    private ConnectionId GetIdFromPath(string usbDeviceSystemPath)
    {
      int retryCount = 0;
      UsbPort usbPort;
      ConnectionId connectionId = null;
      try
      {
        usbPort = new UsbPort(usbDeviceSystemPath, true, _loggingChannelFactory);
        usbPort.Create(FileAccess.ReadWrite, FileShare.ReadWrite, FileMode.Open);
      }
      catch (Win32FileException ex)
      {
        _loggingChannel.Log("Error while scanning usb node list. Cannot create device",
          x => x.Add(ex), Severity.Error);
        return null;
      }

      do
      {

        try
        {
          usbPort.Initialize();
          usbPort.LoadUsbConfiguration();
          // Example: a path of the form 'a#b#SN_01#c' gives pathParts[2] = 'SN_01', which becomes
          // the serial 'SN 01'.
          string[] pathParts = usbDeviceSystemPath.Split('#');
          if (pathParts.Length < 3)
          {
            _loggingChannel.Log("Cannot handle usb path. Ignoring",
              x => x.Add("usbDeviceSystemPath", usbDeviceSystemPath));
            usbPort.Dispose();
            return null;
          }
          string pathSerialNumber = pathParts[2].Replace('_', ' ');
          string deviceSerialNumber = usbPort.SerialNumber;
          connectionId = new ConnectionId(PortTypes.Usb, usbPort.Manufacturer, usbPort.Product,
            usbPort.ProductId.ToString(CultureInfo.InvariantCulture), pathSerialNumber);
          usbPort.Cancel();
          // A mismatch is only logged; the id still uses the serial taken from the path.
          if (pathSerialNumber != deviceSerialNumber)
          {
            _loggingChannel.Log("Probably multiple usb instances found with same serial number",
              x => x.Add("deviceSerialNumber", deviceSerialNumber), Severity.Error);
          }
        }
        catch (UsbPortException ex)
        {
          // retryCount counts the earlier failures: each of the first three failures resets the in
          // pipe and retries, and the fourth returns null, so there are at most four attempts.
          if (retryCount >= 3)
          {
            _loggingChannel.Log("Error while scanning usb node list",
              x => x.Add(ex), Severity.Error);
            usbPort.Dispose();
            return null;
          }

          ++retryCount;
          int tempErrorCount = retryCount;
          _loggingChannel.Log("Retry to scan node list", x => x.Add("errorCount", tempErrorCount),
            Severity.Error);
          try
          {
            usbPort.ResetIn();
          }
          catch (UsbPortException resetException)
          {
            _loggingChannel.Log("Exception occured while reseting usb device",
              x => x.Add(resetException), Severity.Error);
            // A failing reset leaves the loop with connectionId still null, so null is returned
            // after disposal.
            break;
          }
        }
      } while (connectionId == null);

      usbPort.Dispose();
      return connectionId;
    }

    /// <summary>
    /// Any open or close of a tracked port triggers a full rescan on the thread that raised the
    /// event.
    /// </summary>
    private void OnPortStateChanged(object sender, EventArgs e)
    {
      ScanDevices();
    }
  }
}
