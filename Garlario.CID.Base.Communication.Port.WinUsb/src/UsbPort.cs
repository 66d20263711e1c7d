/*
 * Drives a WinUSB device as a port: the inherited file handle is wrapped by a nested UsbInterface,
 * whose WinUSB handle then carries the pipe reads, writes, resets and aborts. Construction only
 * opens the file; Initialize must come next to find the bulk in and out pipes and set their
 * policies, and LoadUsbConfiguration after that to read the device descriptor that the
 * SerialNumber, Manufacturer, Product and ProductId getters depend on. The overridden ReadFile,
 * WriteFile and GetOverlappedResult let the base class's overlapped I/O run on the WinUSB pipes,
 * while Write2 writes synchronously. UsbDeviceInformation enumerates device interfaces through
 * SetupAPI and can force present devices to be removed and re-enumerated. UsbPortException carries
 * the Win32 error codes of the port's native call failures.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Garlario.CID.Base.Communication.Port.WinUsb;
using Garlario.CID.Base.Communication.Shared.Win32;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.CID.Base.Communication.Port.WinUsb
{
    /// <summary>
    ///     Most of the details are described at http://msdn.microsoft.com/en-us/library/ms792844.aspx
    /// </summary>
    internal sealed class UsbPort : File, IUsbPort
    {
        private readonly ILoggingChannelFactory _loggingChannelFactory;
        /// <summary>
        /// Pipe IDs of the bulk endpoints found by Initialize; they stay zero until then, and every
        /// reset, abort, read and write addresses its pipe by one of these IDs.
        /// </summary>
        private byte _inPipe;
        private byte _outPipe;
        /// <summary>
        /// Zero until Initialize finds a bulk out pipe; Write2 treats zero as an uninitialized port
        /// and refuses to write.
        /// </summary>
        private ushort _pipeAlignment;
        private byte _interruptPipe;
        /// <summary>
        /// Created by Initialize from the inherited FileHandle; Dispose sets it to null, while
        /// Close only disposes it.
        /// </summary>
        private UsbInterface _usbInterface;
        /// <summary>
        /// Null until LoadUsbConfiguration runs; the descriptor getters throw UsbPortException
        /// while it is null.
        /// </summary>
        private UnsafeNativeMethods.DescriptorIndex _descriptorIndex;
        private readonly ILoggingChannel _loggingChannel;

        /// <summary>
        ///     Initializes an instance of the UsbPort class
        /// </summary>
        /// <param name="fileName">The name of the port</param>
        /// <param name="overlapped">Opened in overlapped mode</param>
        /// <param name="loggingChannelFactory"></param>
        public UsbPort(string fileName, bool overlapped, ILoggingChannelFactory loggingChannelFactory)
            : this(fileName, overlapped, 1024, loggingChannelFactory)
        {
        }

        /// <summary>
        ///     Initializes an instance of the UsbPort class
        /// </summary>
        /// <param name="fileName">The name of the port</param>
        /// <param name="overlapped">Opened in overlapped mode</param>
        /// <param name="bufferSize">The port buffer size</param>
        /// <param name="loggingChannelFactory"></param>
        public UsbPort(string fileName, bool overlapped, uint bufferSize, ILoggingChannelFactory loggingChannelFactory)
            : base(fileName, overlapped, bufferSize)
        {
            _loggingChannelFactory = loggingChannelFactory;
            // The channel is created from the runtime type, so its log entries are attributed to
            // UsbPort.
            _loggingChannel = loggingChannelFactory.CreateChannel(GetType());
        }

        #region IPort Members

        /// <summary>
        ///     Returns the buffersize of the port.
        /// </summary>
        public uint BufferSize => bufferSize;

        /// <summary>
        /// Returns the serial number of the port. The serial number is part of
        /// the descriptor of the usb device.
        /// </summary>
        public string SerialNumber
        {
            get
            {
                // LoadUsbConfiguration must have run first; each read of this property sends a
                // fresh string-descriptor request to the device instead of using a cached value.
                if (_descriptorIndex == null)
                {
                    throw new UsbPortException("The port has not been initialized correctly");
                }

                return ReadDescriptorInfo(_descriptorIndex.SerialNumberIndex);
            }
        }

        /// <summary>
        /// Returns the name of the manufacturer. The name of the manufacturer is part of
        /// the descriptor of the usb device.
        /// </summary>
        public string Manufacturer
        {
            get
            {
                // Same precondition as SerialNumber; the manufacturer string is also fetched from
                // the device on every access.
                if (_descriptorIndex == null)
                {
                    throw new UsbPortException("The port has not been initialized correctly");
                }

                return ReadDescriptorInfo(_descriptorIndex.ManufacturerIndex);
            }
        }

        /// <summary>
        /// Returns the name of the product. The name of the product is part of
        /// the descriptor of the usb device.
        /// </summary>
        public string Product
        {
            get
            {
                if (_descriptorIndex == null)
                {
                    throw new UsbPortException("The port has not been initialized correctly");
                }

                return ReadDescriptorInfo(_descriptorIndex.ProductIndex);
            }
        }

        /// <summary>
        /// Returns the product id of the product. The name of the product id is part of
        /// the descriptor of the usb device.
        /// </summary>
        public int ProductId
        {
            get
            {
                // ProductId comes from the cached device descriptor, so unlike the string
                // properties it sends no request to the device.
                if (_descriptorIndex == null)
                {
                    throw new UsbPortException("The port has not been initialized correctly");
                }

                return _descriptorIndex.IdProduct;
            }
        }

        /// <summary>
        ///     Do not call CancelIO for write fails.
        ///     Returns a value indicating whether the write failure should be treated as a write-rate or traffic-rate issue
        /// </summary>
        public bool TreatWriteRateAsTrafficRate
        {
            get { return treatWriteRateAsTrafficRate; }
            set { treatWriteRateAsTrafficRate = value; }
        }

        /// <summary>
        ///     Sets the integer reference that is used to count transfered bytes.
        /// </summary>
        /// <param name="integerReference">The integer reference</param>
        public void SetTrafficCounter(IntRefObj integerReference)
        {
            trafficCounter = integerReference;
        }

        /// <summary>
        /// Must follow Initialize, which creates _usbInterface; the device descriptor read here is
        /// kept, and the string properties later use the string indexes it holds.
        /// </summary>
        public void LoadUsbConfiguration()
        {
            _descriptorIndex = _usbInterface.GetDescriptor();
        }

        /// <summary>
        /// Resets the bulk in pipe and, in asynchronous mode, queues a new overlapped read into
        /// SwapFileData using the inherited ReadOverlappedPointer; that read goes through the
        /// ReadFile override, so it targets the in pipe through WinUSB.
        /// </summary>
        public unsafe void ResetIn()
        {
            _loggingChannel.Log(() => ($"resetting in {_inPipe}"));
            _usbInterface.ResetPipe(_inPipe);
            if (synchronous)
            {
                //the synchronous flag seems to mean: don't use
                //asynchronous operations, no matter what flags
                //are we using in CreateFile()...
                return;
            }

            // A false return with ErrorIoPending means the read was queued and completes later;
            // any other error is logged and thrown as UsbPortException, and a true return means
            // the read finished at once.
            if (!ReadFile(SwapFileData, out SwapFileData.Size, ReadOverlappedPointer))
            {
                // this is the normal case assuming async IOs
                int lastError = Marshal.GetLastWin32Error();
                if (lastError != UnsafeNativeMethods.ErrorIoPending)
                {
                    _loggingChannel.Log(() => ($"ReadFile reported {lastError}"));
                    throw GetException((uint)lastError);
                }
            }
            else
            {
                _loggingChannel.Log(() => ("issued synch read"));
            }
        }

        public void ResetOut()
        {
            _loggingChannel.Log(() => ($"resetting out {_outPipe}"));
            _usbInterface.ResetPipe(_outPipe);
            _loggingChannel.Log(() => ("reset out ok"));
        }

        /// <summary>
        /// Must run once after construction and before any pipe operation. It walks the endpoints
        /// of alternate setting 0: a bulk endpoint whose ID has bit 0x80 set is an IN endpoint
        /// under the USB address rule, otherwise it is OUT, and every non-bulk endpoint is stored
        /// as the interrupt pipe. When several endpoints share a role the last one enumerated wins,
        /// e.g. IDs 0x81 then 0x82 leave _inPipe at 0x82.
        /// </summary>
        public void Initialize()
        {
            _usbInterface = new UsbInterface(FileHandle);
            var interfaceDescriptor = _usbInterface.QuerySettings();
            for (byte n = 0; n < interfaceDescriptor.numEndpoints; n++)
            {
                var pipeInformation = _usbInterface.QueryPipe(n);
                if (pipeInformation.pipeType == UnsafeNativeMethods.PipeType.Bulk)
                {
                    if ((pipeInformation.pipeId & 0x80) > 0)
                    {
                        _inPipe = pipeInformation.pipeId;
                    }
                    else
                    {
                        _outPipe = pipeInformation.pipeId;
                        // Holds the max packet size of the bulk out endpoint, which Write2 checks
                        // against.
                        _pipeAlignment = pipeInformation.maximumPacketSize;
                    }
                }
                else
                {
                    _interruptPipe = pipeInformation.pipeId;
                }
            }

            // AutoClearStall lets WinUSB clear a stalled endpoint itself; ShortPackageTerminate on
            // the out pipe makes WinUSB end a write whose length is an exact packet multiple with
            // a zero-length packet. Any failing call throws and leaves the remaining policies
            // unset.
            _usbInterface.SetPipePolicy(_inPipe, UnsafeNativeMethods.PolicyType.AutoClearStall, true);
            _usbInterface.SetPipePolicy(_outPipe, UnsafeNativeMethods.PolicyType.AutoClearStall, true);
            _usbInterface.SetPipePolicy(_outPipe, UnsafeNativeMethods.PolicyType.ShortPackageTerminate, true);
        }

        #endregion

        /// <summary>
        /// The interface is disposed only on the managed path; on the finalizer path the reference
        /// is just dropped and UsbInterface's own finalizer closes its handle. Disposing after
        /// Close does no harm because UsbInterface.Dispose checks Handle.IsClosed.
        /// </summary>
        protected override void Dispose(bool disposeManagedResources)
        {
            if (_usbInterface != null)
            {
                if (disposeManagedResources)
                {
                    _usbInterface.Dispose();
                }

                _usbInterface = null;
            }

            base.Dispose(disposeManagedResources);
        }

        #region Read and Write

        /// <summary>
        /// Synchronous write on the bulk out pipe that bypasses the overlapped WriteFile path. It
        /// rejects any size that is a multiple of the out pipe's packet size: with a 64-byte packet
        /// size, 130 bytes are sent but 128 or 0 bytes throw. Returns the byte count that WinUSB
        /// reports as written.
        /// </summary>
        public uint Write2(FileData data)
        {
            if (_pipeAlignment == 0)
            {
                throw new UsbPortException("The port has not been initialized correctly");
            }

            if (data.Size % _pipeAlignment == 0)
            {
                throw new UsbPortException("Cannot send aligned packages in bulk mode");
            }

            return _usbInterface.WritePipe(_outPipe, data);
        }

        #endregion Read and Write

        #region File Reset

        /// <summary>
        /// Each of the four steps has its own try, so a failure on one pipe is logged and the
        /// remaining steps still run; both aborts come before both resets. Exceptions other than
        /// UsbPortException are not caught here.
        /// </summary>
        public override void Cancel()
        {
            // Abort buffered data
            try
            {
                _usbInterface.AbortPipe(_inPipe);
            }
            catch (UsbPortException ex)
            {
                _loggingChannel.Log(() =>
                    ($"Win32-Error while WinUsb_AbortPipe (in-pipe): {ex.ErrorCode}"));
            }

            try
            {
                _usbInterface.AbortPipe(_outPipe);
            }
            catch (UsbPortException ex)
            {
                _loggingChannel.Log(() =>
                    ($"Win32-Error while WinUsb_AbortPipe (out-pipe): {ex.ErrorCode}"));
            }


            // Reset data toggle
            try
            {
                _usbInterface.ResetPipe(_inPipe);
            }
            catch (UsbPortException ex)
            {
                _loggingChannel.Log(() =>
                    ($"Win32-Error while WinUsb_ResetPipe (in-pipe): {ex.ErrorCode}"));
            }

            try
            {
                _usbInterface.ResetPipe(_outPipe);
            }
            catch (UsbPortException ex)
            {
                _loggingChannel.Log(() =>
                    ($"Win32-Error while WinUsb_ResetPipe (out-pipe): {ex.ErrorCode}"));
            }
        }

        /// <summary>
        /// The interface is disposed before the base file handle it was created from is closed.
        /// </summary>
        public override void Close()
        {
            _usbInterface?.Dispose();
            base.Close();
        }

        #endregion File Reset

        /// <summary>
        /// These three overrides route the base class's read, completion and write calls to the
        /// WinUSB handle and the stored pipe IDs; WriteFile ignores its fileHandle argument.
        /// </summary>
        protected override unsafe bool ReadFile(FileData data, out uint read,
            NativeOverlapped* readNativeOverlapped)
        {
            return UnsafeNativeMethods.ReadPipe(_usbInterface.Handle, _inPipe, data.Data, data.Size, out read,
                readNativeOverlapped);
        }

        protected override unsafe bool GetOverlappedResult(NativeOverlapped* nativeOverlapped,
            out uint bytesTransferred, bool wait)
        {
            return UnsafeNativeMethods.GetOverlappedResult(_usbInterface.Handle, nativeOverlapped, out bytesTransferred,
                wait);
        }

        protected override unsafe bool WriteFile(FileHandle fileHandle, FileData data, out uint writtenSize,
            NativeOverlapped* writeNativeOverlapped)
        {
            return UnsafeNativeMethods.WritePipe2(_usbInterface.Handle, _outPipe, data.Data, data.Size, out writtenSize,
                writeNativeOverlapped);
        }

        protected override Win32FileException GetException()
        {
            return new UsbPortException();
        }

        protected override Win32FileException GetException(uint errorCode)
        {
            return new UsbPortException(errorCode);
        }

        /// <summary>
        /// Reads the last Win32 error when called, so it has to be used right after the failing
        /// native call.
        /// </summary>
        protected override Win32FileException GetException(string message)
        {
            return new UsbPortException((uint)Marshal.GetLastWin32Error(), message);
        }

        /// <summary>
        /// Cancels pending transfers on the in pipe only; unlike Cancel, a failure is thrown
        /// instead of logged.
        /// </summary>
        public void AbortIn()
        {
            _usbInterface.AbortPipe(_inPipe);
        }

        internal void AbortOut()
        {
            _usbInterface.AbortPipe(_outPipe);
        }

        /// <summary>
        /// Requests the string descriptor with language ID 0 and converts it through WCharToChar.
        /// </summary>
        private string ReadDescriptorInfo(byte index)
        {
            return _usbInterface.GetDescriptor(UnsafeNativeMethods.DescriptorTypeString, index);
        }

        /// <summary>
        /// Class that provides information about the usb devices
        /// </summary>
        internal class UsbDeviceInformation
        {
            /// <summary>
            /// Returns the device paths of all present interfaces of the given class GUID. A
            /// malformed GUID string throws from the Guid constructor, which is not caught here; a
            /// Win32FileException during enumeration is logged with the GUID, and any paths
            /// collected before it are still returned.
            /// </summary>
            public static System.Collections.Generic.IList<string> GetDeviceList(string deviceGuidString,
                ILoggingChannelFactory loggingChannelFactory)
            {
                var devicePathList = new System.Collections.Generic.List<string>();
                try
                {
                    // Disposing the list destroys the SetupAPI set even when enumeration throws.
                    using (var usbDeviceList = new UsbDeviceList(new Guid(deviceGuidString)))
                    {
                        foreach (string item in usbDeviceList)
                        {
                            devicePathList.Add(item);
                        }
                    }
                }
                catch (Win32FileException e)
                {
                    // The channel is created only when an error has to be logged.
                    loggingChannelFactory.CreateChannel(typeof(UsbDeviceInformation))
                        .Log(() => "Error while getting USB devices", (x) =>
                        {
                            x.Add(e);
                            x.Add("DeviceGUID", deviceGuidString);
                        }, Severity.Error);
                }

                return devicePathList;
            }

            /// <summary>
            /// Forces present devices of the class GUID to be removed and re-enumerated. Returns
            /// true when no device set is obtained; otherwise the first failing step stops the
            /// loop, and the result depends on the final Win32 error and the last
            /// configuration-manager return code.
            /// </summary>
            public static bool ResetDevices(Guid deviceGuid, ILoggingChannelFactory loggingChannelFactory)
            {
                int win32ErrorCode = 0;
                int returnValue = 0;

                string methodName = MethodBase.GetCurrentMethod().Name;

                var loggingChannel = loggingChannelFactory.CreateChannel(typeof(UsbDeviceInformation));

                // Create a list of all devices with the given device guid
                var deviceInfoSet = UnsafeNativeMethods.GetClassDevs(ref deviceGuid, IntPtr.Zero, IntPtr.Zero,
                    (UInt32)(UnsafeNativeMethods.GetClassDevsFlags.Present |
                            UnsafeNativeMethods.GetClassDevsFlags.DeviceInterface));
                // A zero handle counts as nothing to reset, so the method reports success.
                if (deviceInfoSet == IntPtr.Zero)
                {
                    return true;
                }

                // One interface-data structure is refilled on each iteration; the loop ends when
                // EnumDeviceInterfaces returns false, normally at the end of the set.
                var deviceInterfaceData = new UnsafeNativeMethods.DeviceInterfaceData(deviceGuid);

                // Enumerate devices in list
                for (uint index = 0;
                    UnsafeNativeMethods.EnumDeviceInterfaces(deviceInfoSet, IntPtr.Zero, ref deviceGuid, index,
                        ref deviceInterfaceData);
                    index++)
                {
                    // The same index addresses both the interface list and the device-info list of
                    // the set.
                    var deviceInfoData = new UnsafeNativeMethods.DeviceInfoData();

                    // Get device info 
                    if (!UnsafeNativeMethods.EnumDeviceInfo2(deviceInfoSet, index, deviceInfoData))
                    {
                        // UnsafeNativeMethods.InvalidHandleValue - the device doesnt exist => fine here
                        win32ErrorCode = Marshal.GetLastWin32Error();

                        loggingChannel.Log(() =>
                                ($"{methodName}: Received errorcode from SetupDiEnumDeviceInfo {win32ErrorCode}"),
                            Severity.Error);
                        break;
                    }

                    // Get parent device
                    // Only parent of the In- and Out-Pipe is returned since we are looking for the device guid. 
                    // Otherwise the port would have been successfully opened => no need for reset...
                    // Also need to call QueryAndRemoveSubTree on the parent to avoid side effects on other pipes (e.g. Gas-level changing pipe)
                    UInt32 parentHandle;
                    // parentHandle is kept for the re-enumeration step after the removal.
                    returnValue = UnsafeNativeMethods.GetParent(out parentHandle, deviceInfoData.deviceInstance, 0);
                    if (returnValue != UnsafeNativeMethods.CrSuccess)
                    {
                        loggingChannel.Log(() => ($"{methodName}: Received errorcode from CM_Get_Parent {returnValue}"),
                            Severity.Error);
                        break;
                    }

                    // Remove parent with subtree from pnp-manager. This removes all pipes of the parent. 
                    UnsafeNativeMethods.PnpVetoType vetoType;
                    var vetoNameBuffer = new StringBuilder(255);
                    returnValue = UnsafeNativeMethods.QueryAndRemoveSubTree(deviceInfoData.deviceInstance,
                        out vetoType, vetoNameBuffer, 255, 0);
                    // A call that succeeds but reports a veto type other than VetoTypeUnknown
                    // means the removal was refused; vetoNameBuffer receives up to 255 characters
                    // of the vetoing name, which is not logged.
                    if ((returnValue != UnsafeNativeMethods.CrSuccess) ||
                        (vetoType != UnsafeNativeMethods.PnpVetoType.VetoTypeUnknown))
                    {
                        loggingChannel.Log(() =>
                                ($"{methodName}: Received errorcode from CM_Query_And_Remove_SubTree {returnValue} {vetoType}"),
                            Severity.Error);
                        break;
                    }

                    // Reenumerate Hostcontroller to make sure the driver for the device is freed.
                    // Very important here it seems is the 150ms.
                    Thread.Sleep(150);
                    loggingChannel.Log(() =>
                        ($"{methodName}: Removed device. Enumerating the host again"));
                    // A failed re-enumeration is logged but does not stop the loop; its code stays
                    // in returnValue and decides the result if this was the last device.
                    returnValue = UnsafeNativeMethods.ReenumerateDeviceNode(parentHandle, 0);
                    if (returnValue != UnsafeNativeMethods.CrSuccess)
                    {
                        loggingChannel.Log(() =>
                                ($"{methodName}: Received errorcode from CM_Reenumerate_DevNode {returnValue}"),
                            Severity.Error);
                    }
                }

                // The error left by the last native call decides the outcome: NoMoreItems or
                // success means the scan ended normally, and the result is then true only if the
                // last configuration-manager call succeeded.
                win32ErrorCode = Marshal.GetLastWin32Error();
                if ((win32ErrorCode == UnsafeNativeMethods.Win32ErrorNoMoreItems) ||
                    (win32ErrorCode == UnsafeNativeMethods.Win32ErrorSuccess))
                {
                    UnsafeNativeMethods.DestroyDeviceInfoList(deviceInfoSet);
                    return (returnValue == UnsafeNativeMethods.CrSuccess);
                }

                loggingChannel.Log(() =>
                    ($"{methodName}: Received errorcode {win32ErrorCode} while scanning. No usb devices with {deviceGuid} will be available"),
                    Severity.Error);
                return false;
            }

            /// <summary>
            /// Lists the setup class names of interfaces across all device classes, adding at most
            /// one entry per index, so a class name repeats once for each device in that class.
            /// Indexes whose query fails with an error other than NoMoreItems are skipped, and
            /// failure to destroy the set throws UsbPortException.
            /// </summary>
            public static System.Collections.ArrayList GetDeviceList()
            {
                var deviceGuid = Guid.Empty;

                var deviceInfoList = UnsafeNativeMethods.GetClassDevs(ref deviceGuid, IntPtr.Zero, IntPtr.Zero,
                    (UInt32)(UnsafeNativeMethods.GetClassDevsFlags.AllClasses |
                            UnsafeNativeMethods.GetClassDevsFlags.DeviceInterface));
                if (deviceInfoList == IntPtr.Zero)
                {
                    // No connected usb devices found 
                    return new System.Collections.ArrayList(0);
                }

                int deviceIndex = 0;
                var deviceList = new System.Collections.ArrayList(256);

                do
                {
                    var deviceInterfaceData = new UnsafeNativeMethods.DeviceInterfaceData();
                    //  Get the interface data
                    if (!UnsafeNativeMethods.EnumDeviceInfo(deviceInfoList, deviceIndex, ref deviceInterfaceData))
                    {
                        if (Marshal.GetLastWin32Error() == UnsafeNativeMethods.Win32ErrorNoMoreItems)
                        {
                            break;
                        }

                        deviceIndex++;
                        continue;
                    }

                    int sizeRequired = 0;
                    // The buffer holds 1000 characters, matching the size passed; if a name does
                    // not fit, ClassNameFromGuid returns false and that index adds nothing.
                    var classNameBuffer = new StringBuilder(1000);

                    if (UnsafeNativeMethods.ClassNameFromGuid(ref deviceInterfaceData.interfaceClassGuid, classNameBuffer,
                        1000, ref sizeRequired))
                    {
                        deviceList.Add(classNameBuffer.ToString());
                    }
                } while (++deviceIndex > 0);

                if (!UnsafeNativeMethods.DestroyDeviceInfoList(deviceInfoList))
                {
                    throw new UsbPortException();
                }

                return deviceList;
            }

            /// <summary>
            /// Class that handles the USB device list.
            /// </summary>
            internal class UsbDeviceList : IDisposable, System.Collections.Generic.IEnumerable<string>
            {
                /// <summary>
                /// Refilled by each EnumDeviceInterfaces call and read by GetDeviceInterfaceDetail,
                /// so the detail always belongs to the most recently enumerated index.
                /// </summary>
                private UnsafeNativeMethods.DeviceInterfaceData _deviceInterfaceData;

                private Guid _deviceGuid;

                // Handle to a device information set
                private IntPtr _deviceInfoSet = IntPtr.Zero;

                /// <summary>
                /// Selects only present devices that expose the given interface class; the
                /// parameterless overload instead uses an empty GUID with AllClasses. Both throw
                /// Win32FileException when the set handle is zero.
                /// </summary>
                public UsbDeviceList(Guid deviceGuid)
                {
                    _deviceGuid = deviceGuid;
                    _deviceInfoSet = UnsafeNativeMethods.GetClassDevs(ref _deviceGuid, IntPtr.Zero, IntPtr.Zero,
                        (UInt32)(UnsafeNativeMethods.GetClassDevsFlags.Present |
                                 UnsafeNativeMethods.GetClassDevsFlags.DeviceInterface));
                    if (_deviceInfoSet == IntPtr.Zero)
                    {
                        throw new Win32FileException();
                    }

                    _deviceInterfaceData = new UnsafeNativeMethods.DeviceInterfaceData(_deviceGuid);
                }


                public UsbDeviceList()
                {
                    _deviceGuid = Guid.Empty;
                    _deviceInfoSet = UnsafeNativeMethods.GetClassDevs(ref _deviceGuid, IntPtr.Zero, IntPtr.Zero,
                        (UInt32)(UnsafeNativeMethods.GetClassDevsFlags.AllClasses |
                                 UnsafeNativeMethods.GetClassDevsFlags.DeviceInterface));
                    if (_deviceInfoSet == IntPtr.Zero)
                    {
                        throw new Win32FileException();
                    }

                    _deviceInterfaceData = new UnsafeNativeMethods.DeviceInterfaceData(_deviceGuid);
                }

                /// <summary>
                /// Returns false at the end of the set (NoMoreItems) or when no error code is set;
                /// any other error throws.
                /// </summary>
                public bool EnumDeviceInterfaces(uint index)
                {
                    if (!UnsafeNativeMethods.EnumDeviceInterfaces(_deviceInfoSet, IntPtr.Zero, ref _deviceGuid, index,
                        ref _deviceInterfaceData))
                    {
                        int lastError = Marshal.GetLastWin32Error();
                        if (lastError != UnsafeNativeMethods.Win32ErrorNoMoreItems &&
                            lastError != UnsafeNativeMethods.Win32ErrorSuccess)
                        {
                            throw new Win32FileException(lastError);
                        }

                        return false;
                    }

                    return true;
                }

                /// <summary>
                /// Two-call pattern: the first call with no buffer only reports neededSize and is
                /// expected to fail with ErrorInsufficientBuffer; the second fills a
                /// DeviceInterfaceDetailData using that size and yields the device path.
                /// </summary>
                public string GetDeviceInterfaceDetail()
                {
                    UInt32 neededSize;

                    // First call to get the needed information
                    if (!UnsafeNativeMethods.GetDeviceInterfaceDetail1(_deviceInfoSet, ref _deviceInterfaceData,
                        IntPtr.Zero, 0, out neededSize, IntPtr.Zero))
                    {
                        int lastError = Marshal.GetLastWin32Error();
                        if (lastError != UnsafeNativeMethods.Win32ErrorInsufficientBuffer)
                        {
                            throw new Win32FileException(lastError);
                        }
                    }

                    var data = new UnsafeNativeMethods.DeviceInterfaceDetailData();
                    if (!UnsafeNativeMethods.GetDeviceInterfaceDetail2(_deviceInfoSet, ref _deviceInterfaceData, data,
                        neededSize, out _, IntPtr.Zero))
                    {
                        throw new Win32FileException();
                    }

                    return data.devicePath;
                }

                ~UsbDeviceList()
                {
                    Dispose(false);
                }

                public void Dispose()
                {
                    Dispose(true);
                    GC.SuppressFinalize(this);
                }

                /// <summary>
                /// Zeroing the handle turns repeated Dispose calls and the later finalizer into
                /// no-ops; both the managed and the finalizer paths destroy the set.
                /// </summary>
                protected virtual void Dispose(bool disposeManagedResources)
                {
                    if (_deviceInfoSet == IntPtr.Zero)
                    {
                        return;
                    }

                    UnsafeNativeMethods.DestroyDeviceInfoList(_deviceInfoSet);

                    _deviceInfoSet = IntPtr.Zero;
                }

                System.Collections.Generic.IEnumerator<string> System.Collections.Generic.IEnumerable<string>.GetEnumerator()
                {
                    return new UsbDeviceListEnumerator(this);
                }

                public System.Collections.IEnumerator GetEnumerator()
                {
                    return new UsbDeviceListEnumerator(this);
                }

                /// <summary>
                /// The enumerator keeps only an index; the interface data it depends on lives in
                /// the shared list and is replaced by every MoveNext.
                /// </summary>
                internal class UsbDeviceListEnumerator : System.Collections.Generic.IEnumerator<string>
                {
                    private readonly UsbDeviceList _usbDeviceList;
                    private int _index = -1;

                    public UsbDeviceListEnumerator(UsbDeviceList usbDeviceList)
                    {
                        _usbDeviceList = usbDeviceList;
                    }

                    /// <summary>
                    /// Each read of Current makes two native calls for the interface enumerated by
                    /// the last MoveNext; before the first MoveNext it throws
                    /// InvalidOperationException.
                    /// </summary>
                    public string Current
                    {
                        get
                        {
                            if (_index == -1)
                            {
                                throw new InvalidOperationException();
                            }

                            return _usbDeviceList.GetDeviceInterfaceDetail();
                        }
                    }

                    object System.Collections.IEnumerator.Current
                    {
                        get
                        {
                            if (_index == -1)
                            {
                                throw new InvalidOperationException();
                            }

                            return _usbDeviceList.GetDeviceInterfaceDetail();
                        }
                    }

                    public void Dispose()
                    {
                    }

                    /// <summary>
                    /// Advances first, so the first call enumerates index 0; with two interfaces,
                    /// successive calls return true, true, false.
                    /// </summary>
                    public bool MoveNext()
                    {
                        _index++;
                        return _usbDeviceList.EnumDeviceInterfaces((uint)_index);
                    }

                    /// <summary>
                    /// Only resets the index; the list's interface data keeps the last enumerated
                    /// entry until the next MoveNext.
                    /// </summary>
                    public void Reset()
                    {
                        _index = -1;
                    }
                }
            }
        }

        /// <summary>
        /// Class that provides access to functions that handle USB interface instances.
        /// </summary>
        internal class UsbInterface : IDisposable
        {
            /// <summary>
            /// WinUSB handle created from the port's file handle; all pipe calls and the port's
            /// overlapped I/O go through it.
            /// </summary>
            public UnsafeNativeMethods.UsbFileHandle Handle;

            /// <summary>
            /// A failed WinUSB initialization throws UsbPortException carrying the last Win32
            /// error.
            /// </summary>
            public UsbInterface(FileHandle fileHandle)
            {
                if (!UnsafeNativeMethods.Initialize(fileHandle, out Handle))
                {
                    throw new UsbPortException();
                }
            }

            /// <summary>
            /// Queries alternate setting 0 of the interface; its endpoint count bounds the pipe
            /// loop in UsbPort.Initialize.
            /// </summary>
            public UnsafeNativeMethods.UsbInterfaceDescriptor QuerySettings()
            {
                if (!UnsafeNativeMethods.QueryInterfaceSettings(Handle, 0,
                    out var interfaceDescriptor))
                {
                    throw new UsbPortException();
                }

                return interfaceDescriptor;
            }

            public UnsafeNativeMethods.WinUsbPipeInformation QueryPipe(byte index)
            {
                if (!UnsafeNativeMethods.QueryPipe(Handle, 0,
                    index, out var info))
                {
                    throw new UsbPortException();
                }

                return info;
            }

            /// <summary>
            /// The policy value is passed as a single byte, 1 for true and 0 for false.
            /// </summary>
            public void SetPipePolicy(byte pipeId, UnsafeNativeMethods.PolicyType policyType, bool value)
            {
                var buffer = new byte[1];
                buffer[0] = (byte)(value ? 1 : 0);
                if (!UnsafeNativeMethods.SetPipePolicy(Handle, pipeId, (uint)policyType, 1,
                    buffer))
                {
                    throw new UsbPortException("Error while enabling or disabling policy on pipe");
                }
            }

            /// <summary>
            /// Reads the device descriptor (index 0, language 0) into a 256-byte buffer, offering
            /// 255 bytes of it; DescriptorIndex then takes the string indexes and the product ID
            /// from those bytes.
            /// </summary>
            public UnsafeNativeMethods.DescriptorIndex GetDescriptor()
            {
                uint lengthTransferred;
                var desc = new byte[256];
                if (!UnsafeNativeMethods.GetDescriptor(Handle, UnsafeNativeMethods.DescriptorTypeDevice, 0, 0, desc,
                    (uint)(desc.Length - 1), out lengthTransferred))
                {
                    throw new UsbPortException();
                }

                return new UnsafeNativeMethods.DescriptorIndex(desc);
            }

            /// <summary>
            /// Returns the text of a string descriptor; lengthTransferred limits how many bytes
            /// WCharToChar reads.
            /// </summary>
            public string GetDescriptor(byte descriptorType, byte index)
            {
                uint lengthTransferred;
                var desc = new byte[256];
                if (!UnsafeNativeMethods.GetDescriptor(Handle, descriptorType, index, 0, desc,
                    (uint)(desc.Length - 1),
                    out lengthTransferred))
                {
                    throw new UsbPortException();
                }

                return WCharToChar(desc, lengthTransferred);
            }

            public void ResetPipe(byte pipeId)
            {
                if (!UnsafeNativeMethods.ResetPipe(Handle, pipeId))
                {
                    throw new UsbPortException();
                }
            }

            /// <summary>
            /// Passes no overlapped structure, so the call returns only after WinUSB finishes the
            /// transfer; this is the path Write2 uses.
            /// </summary>
            public uint WritePipe(byte pipeId, FileData data)
            {
                uint writtenSize;
                if (!UnsafeNativeMethods.WritePipe(Handle, pipeId, data.Data, data.Size,
                    out writtenSize, IntPtr.Zero))
                {
                    throw new UsbPortException();
                }

                return writtenSize;
            }

            public void AbortPipe(byte pipeId)
            {
                if (!UnsafeNativeMethods.AbortPipe(Handle, pipeId))
                {
                    throw new UsbPortException();
                }
            }

            /// <summary>
            /// Keeps only the low byte of each two-byte unit, starting after the two header bytes.
            /// Example: a descriptor for "AB" is 6 bytes with 'A' at offset 2 and 'B' at offset 4,
            /// so x takes 2 and 4 and the result is "AB"; a length of 2 or less yields an empty
            /// string.
            /// </summary>
            private static string WCharToChar(byte[] wideCharBuffer, uint length)
            {
                if (length > wideCharBuffer.Length)
                {
                    throw new ArgumentOutOfRangeException("length");
                }

                string returnValue = string.Empty;
                // Skip the first bytes of the buffer because instead of source plus first nonnull chararacter
                // the buffer contains the overall length of the desciptor plus descriptor type in some cases
                for (int x = 2; x < length; x += 2)
                {
                    returnValue += ((char)wideCharBuffer[x]).ToString();
                }

                return returnValue;
            }

            ~UsbInterface()
            {
                Dispose(false);
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// Checking IsClosed turns repeat calls into no-ops, so Close followed by Dispose on
            /// the port closes the handle only once.
            /// </summary>
            protected virtual void Dispose(bool disposeManagedResources)
            {
                if (Handle.IsClosed)
                {
                    return;
                }

                Handle.Close();
            }
        }
    }

    [Serializable]
    public class UsbPortException : Win32FileException
    {
        /// <summary>
        /// Captures the last Win32 error at construction, so it must be created right after the
        /// failing native call, before another call can overwrite that error.
        /// </summary>
        public UsbPortException()
            : this((uint)Marshal.GetLastWin32Error())
        {
        }

        /// <summary>
        /// Message-only failures carry error code 0.
        /// </summary>
        public UsbPortException(string message)
            : base(0, message)
        {
        }

        public UsbPortException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public UsbPortException(uint errorCode, string message)
            : base(errorCode, message)
        {
        }

        public UsbPortException(uint errorCode)
            : base(errorCode)
        {
        }

        /// <summary>
        /// Lets the [Serializable] exception be rebuilt from serialized data.
        /// </summary>
        protected UsbPortException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext streamingContext)
            : base(info, streamingContext)
        {
        }
    }
}
