/*
 * Wraps one WinUsb device path as a port that can be opened, written to and closed, with a
 * background thread that reads blocks and hands them to a single registered observer. Open creates
 * and initializes the UsbPort, marks the port online, starts the receive thread and raises
 * PortOpened. Close cancels and closes the device, wakes the receive thread, briefly joins it,
 * then raises PortClosed. Reads that fail with the not-functioning error go through escalating
 * recovery: retry, in-pipe reset, pipe abort, and finally a reset of every device with the
 * Garlario interface GUID. _synchObject serializes opening, closing, writing and read recovery,
 * and _receiveSynchEvent pauses the receive loop while no observer is registered.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Garlario.CID.API.Shared.Exceptions;
using Garlario.CID.Base.Communication.Port.WinUsb.Helper;
using Garlario.CID.Base.Communication.Shared;
using Garlario.CID.Base.Communication.Shared.Win32;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.CID.Base.Communication.Port.WinUsb
{
  public class WinUsb : MarshalByRefObject, IWinUsb
  {
    /// <summary>
    /// Win32 error code that TryReceive and TryResetIn treat as recoverable; Receive also throws it
    /// once every recovery step has failed.
    /// </summary>
    private const uint DeviceNotFunctioningErrorCode = 31;
    /// <summary>
    /// Error code the receive thread accepts as a normal end, as when Close cancels a pending read;
    /// it is not reported to the observer.
    /// </summary>
    private const uint OperationAbortedErrorCode = 995;

    private readonly object _synchObject = new object();
    private bool _isOpen;
    private readonly string _systemPath;
    private readonly ILoggingChannelFactory _loggingChannelFactory;
    private Thread _receiveThread;
    private IUsbPort _usbDevice;
    private readonly ILoggingChannel _loggingChannel;
    private IPortObserver _localObserver;
    /// <summary>
    /// Gates the receive loop after each block: Register sets it, Unregister resets it, and Close
    /// sets it so a waiting thread can see the port is offline and exit.
    /// </summary>
    private ManualResetEvent _receiveSynchEvent;
    private bool _isDisabled;
    private bool _disposed;

    public bool IsConnected { get; internal set; }
    public string SystemPath => _systemPath;
    public ConnectionId Id { get; }
    public event EventHandler PortClosed;
    public event EventHandler PortOpened;
    public bool Online => _isOpen;

    /// <summary>
    /// False while no device object exists, that is before the first Open, after a failed Open, or
    /// after Close.
    /// </summary>
    public bool Asynchronous => UsbDevice?.Overlapped ?? false;
    public IPortObserver PortObserver => _localObserver;

    public bool IsDisabled
    {
      get => _isDisabled;

      set
      {
        // Only an actual change closes or reopens the port, so assigning the current value again
        // has no effect.
        if (_isDisabled != value)
        {
          _isDisabled = value;
          if (_isDisabled)
            Close();
          else
            Open();
        }
      }
    }

    public IUsbPort UsbDevice => _usbDevice;

    public WinUsb(ConnectionId id, string systemPath, ILoggingChannelFactory loggingChannelFactory)
    {
      Id = id;
      _systemPath = systemPath;
      _loggingChannelFactory = loggingChannelFactory;
      _loggingChannel = loggingChannelFactory.CreateChannel(GetType());
      // Starts unsignaled, so the receive thread reads one block and then waits until an observer
      // registers.
      _receiveSynchEvent = new ManualResetEvent(false);
    }

    public void Open()
    {
      lock (_synchObject)
      {
        // A second Open is only logged, so no second receive thread is started.
        if (_isOpen)
        {
          _loggingChannel.Log("Port is already open", Severity.Warning);
          return;
        }

        _loggingChannel.Log("Opening port", Severity.Informational);

        try
        {
          // Close and a failed open both set the device to null, so a new UsbPort is created here
          // after either of them.
          if (UsbDevice == null)
            _usbDevice = new UsbPort(_systemPath, true, 1024, _loggingChannelFactory);

          UsbDevice.Create(FileAccess.ReadWrite, FileShare.ReadWrite, FileMode.Open);
          UsbDevice.Initialize();
        }
        catch (Win32FileException e)
        {
          _loggingChannel.Log("Failed to open port", x => x.Add(e), Severity.Error);

          // The half-opened device is discarded so the next Open starts from scratch; the caller
          // sees only a PortException with OpenFailed wrapping the Win32 error.
          UsbDevice?.Dispose();
          _usbDevice = null;
          
          throw new PortException(PortException.ErrorCode.OpenFailed, e);
        }

        // Set before the thread starts because the receive loop runs only while this flag is true.
        _isOpen = true;
      }

      _loggingChannel.Log("Opened port", Severity.Informational);

      // The caller's activity is captured and restored inside the thread so the thread's log
      // entries share that activity.
      ActivityId activityId = Activity.Current;
      _receiveThread =
        new Thread(() => ReveiveThreadMethod(activityId))
        {
          IsBackground = true,
          Priority = ThreadPriority.AboveNormal,
          Name = Id.ToString()
        };
      _receiveThread.Start();

      PortOpened?.Invoke(this, EventArgs.Empty);
    }

    public void Send(FileData fileData)
    {
      if (!_isOpen)
        throw new PortException(PortException.ErrorCode.PortNotOpen);
      try
      {
        Write(fileData);
      }
      catch (UsbPortException e)
      {
        _loggingChannel.Log("Error while writing to port. Resetting write pipe...", x => x.Add(e), Severity.Error);

        // A failed write gets exactly one recovery: reset the out pipe and write the whole block
        // again; a second UsbPortException reaches the caller.
        UsbDevice.ResetOut();

        _loggingChannel.Log("Resetting write pipe was successful. Resending data...");

        Write(fileData);

        _loggingChannel.Log("Resending data was successful");
      }
    }

    private FileData TryReceive()
    {
      try
      {
        FileData fileData = UsbDevice.Read();
        _loggingChannel.Log("Data received from Port", x =>
        {
          x.Add("Port", _systemPath);
          x.ToBinaryLogData("Data", fileData.Data.Take(Convert.ToInt32(fileData.Size)).ToArray());
        }, Severity.Informational);
        return fileData;
      }
      catch (UsbPortException ex)
      {
        // Only the not-functioning error becomes null so Receive can try to recover; every other
        // error goes straight to the receive thread.
        if (ex.ErrorCode == DeviceNotFunctioningErrorCode)
          return null;
        throw;
      }
    }

    /// <summary>
    /// Recovery escalates in steps, each followed by one more read: plain retry, in-pipe reset,
    /// then abort plus reset. Only the first read runs outside the lock, so a normal blocking read
    /// does not hold up Write or Close.
    /// </summary>
    public FileData Receive()
    {
      FileData fileData = TryReceive();
      if (fileData != null)
        return fileData;
      lock (_synchObject)
      {
        // A null device means Close ran while the first read was failing, so recovery is skipped
        // and the error is raised at once.
        if (UsbDevice == null)
          throw new UsbPortException(DeviceNotFunctioningErrorCode);
        _loggingChannel.Log(
          "The Usb driver report an error. Trying to restart the read operation.");
        fileData = TryReceive();
        if (fileData != null)
        {
          _loggingChannel.Log("Recovered data block of in first attempt.");
          return fileData;
        }

        _loggingChannel.Log("Restarting the read operation failed.");
        if (TryResetIn())
        {
          fileData = TryReceive();
          if (fileData != null)
          {
            _loggingChannel.Log("Recovered data block in second attempt.");
            return fileData;
          }
        }

        _loggingChannel.Log("Resetting pipe failed. Trying to abort it.");
        // Reached when TryResetIn has failed three times or the retry after a reset still found
        // nothing; the pipe is aborted before a second round of resets.
        UsbDevice.AbortIn();
        _loggingChannel.Log("Aborted read pipe.");
        if (TryResetIn())
        {
          fileData = TryReceive();
          if (fileData != null)
          {
            _loggingChannel.Log("Recovered data block in third attempt.");
            return fileData;
          }
        }
      }

      // ReconnectDriver closes this port, then resets every device with the Garlario interface
      // GUID; the exception that follows ends the receive loop.
      ReconnectDriver();
      throw new UsbPortException(DeviceNotFunctioningErrorCode);
    }

    public void Close()
    {
      lock (_synchObject)
      {
        if (!_isOpen)
        {
          _loggingChannel.Log("Port has already been closed", x => x.Add("ID", Id), Severity.Warning);
          return;
        }

        // Cleared under the lock so a concurrent Open or Close sees the new state; the device
        // itself is shut down without holding the lock.
        _isOpen = false;
      }

      try
      {
        if (UsbDevice != null)
        {
          // Cancel runs before Close so a read pending on the receive thread can return; the
          // receive loop treats an operation-aborted error as a normal end.
          UsbDevice.Cancel();
          UsbDevice.Close();
        }
      }
      finally
      {
        _usbDevice = null;
        // Wakes the receive thread if it is waiting for an observer, so it rechecks _isOpen and
        // exits; Join waits at most 200 ms and does not fail if the thread is still running.
        _receiveSynchEvent.Set();
        _receiveThread.Join(200);

        _loggingChannel.Log("Port closed", Severity.Informational);
      }

      PortClosed?.Invoke(this, EventArgs.Empty);
    }

    private void Write(FileData data)
    {
      uint bytesWritten = 0U;
      FileData remainingData = data;
      lock (_synchObject)
      {
        do
        {
          FileData fileData = remainingData;
          _loggingChannel.Log("Sending data to Port", x =>
          {
            x.Add("Port", _systemPath);
            x.ToBinaryLogData("Data", fileData.Data.Take(Convert.ToInt32(fileData.Size)).ToArray());
          }, Severity.Informational);

          // bytesWritten counts bytes written so far. Example: Size 100, first write 60, so the next block
          // starts at offset 60.
          bytesWritten += UsbDevice.Write2(remainingData);

          if (bytesWritten != data.Size)
          {
            // The total is copied so the log delegate sees this pass's value rather than a later
            // value of bytesWritten.
            uint writtenSoFar = bytesWritten;
            _loggingChannel.Log("Partial message wrote. Sending remaining data",
              x =>
              {
                x.Add("Size", data.Size);
                x.Add("Sended", writtenSoFar);
              }, Severity.Warning);
            remainingData = new FileData(data.Data.Skip((int) bytesWritten).ToArray());
          }
        } while (bytesWritten < data.Size);
      }
    }

    /// <summary>
    /// Tries up to three in-pipe resets, sleeping 8^attempt ms before each, i.e. 1, 8 and 64 ms.
    /// Returns true on the first success and false when all three fail with the not-functioning
    /// error; any other UsbPortException is rethrown.
    /// </summary>
    private bool TryResetIn()
    {
      for (int attempt = 0; attempt < 3; ++attempt)
      {
        int attemptIndex = attempt;

        Thread.Sleep((int) Math.Pow(8, attemptIndex));
        try
        {
          _loggingChannel.Log("Trying to reset read pipe", x =>
          {
            x.Add("Attempt", attemptIndex + 1);
            x.Add("Retries", 3);
          }, Severity.Warning);

          UsbDevice.ResetIn();

          _loggingChannel.Log("Pipe was reseted successfully");

          return true;
        }
        catch (UsbPortException ex)
        {
          if (ex.ErrorCode != DeviceNotFunctioningErrorCode)
            throw;
        }
      }

      return false;
    }

    private void ReconnectDriver()
    {
      Close();
      UsbPort.UsbDeviceInformation.ResetDevices(new Guid(WinUsbPortScanner.GarlarioDeviceGuidString), _loggingChannelFactory);
    }

    /// <summary>
    /// While the port is open, reads a block through Receive, hands it to the observer, disposes
    /// it, then waits on _receiveSynchEvent. Any exception ends the loop and closes the port; if
    /// Close had already run, that call only logs that the port is already closed.
    /// </summary>
    private void ReveiveThreadMethod(ActivityId activityId)
    {
      using (new ActivityBlock(activityId, "MAP Base - Communication - WinUsb"))
      {
        FileData fileData = null;
        try
        {
          _loggingChannel.Log("Start receive thread");

          while (_isOpen)
          {
            fileData = Receive();
            if (_localObserver != null)
            {
              _localObserver.OnDataReceived(this, fileData.Data, fileData.Size);
              fileData.Dispose();
              fileData = null;
            }

            // Blocks while no observer is registered; Register sets the event, and Close sets it
            // so the thread can leave.
            _receiveSynchEvent.WaitOne();
          }
        }
        catch (Exception e)
        {
          // An operation-aborted Win32 error is treated as a normal end and not reported; anything
          // else is logged with the pending block's bytes and passed to the observer.
          if (!(e is Win32FileException) || ((Win32FileException) e).ErrorCode != OperationAbortedErrorCode)
          {
            _loggingChannel.Log("Exception occurred while receiving data. Abort receive loop and closing port.",
              x =>
              {
                x.Add(e);
                if (fileData != null)
                  x.Add("Data",
                    string.Join(",",
                      fileData.Data.Take((int) fileData.Size)
                        .Select(d => d.ToString(CultureInfo.InvariantCulture))
                        .ToArray()));
              }, Severity.Error);

            _localObserver?.OnExceptionOccurred(this, e);
          }

          Close();
        }

        _loggingChannel.Log("Exit receive thread");
      }
    }


    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    
    /// <summary>
    /// Runs only once because of _disposed. An open port is closed first, then the device and the
    /// event are released; with false, only the flag is set.
    /// </summary>
    protected virtual void Dispose(bool disposeManagedResources)
    {
      if (_disposed)
        return;

      if (disposeManagedResources)
      {
        if (_isOpen)
          Close();
        if (UsbDevice != null)
        {
          UsbDevice.Dispose();
          _usbDevice = null;
        }
        if (_receiveSynchEvent != null)
        {
          _receiveSynchEvent.Dispose();
          _receiveSynchEvent = null;
        }
      }

      _disposed = true;
    }

    public void Register(IPortObserver observer)
    {
      // Only one observer is kept: registering replaces any previous one and releases the receive
      // loop.
      _localObserver = observer;
      _receiveSynchEvent.Set();
    }

    public void Unregister(IPortObserver observer)
    {
      // The event is reset even when the given observer is not the current one, so the loop pauses
      // until the next Register.
      _receiveSynchEvent.Reset();
      if (_localObserver == observer)
        _localObserver = null;
    }
  }
}
