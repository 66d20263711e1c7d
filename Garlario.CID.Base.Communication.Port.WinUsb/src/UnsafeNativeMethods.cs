/*
 * Declares the native calls for finding a WinUSB device and driving its pipes: setupapi lists the
 * device interfaces of a class GUID and yields each device path, WinUsb_Initialize turns a file
 * handle opened on that path into an interface handle, the interface and pipe queries find the
 * endpoints, and the pipe and descriptor calls move data and read identity strings. The cfgmgr32
 * calls work on the device instance number that SetupDiEnumDeviceInfo fills in, and report through
 * a CONFIGRET result instead of the last error.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Garlario.CID.Base.Communication.Shared.Win32;
using Microsoft.Win32.SafeHandles;

namespace Garlario.CID.Base.Communication.Port.WinUsb
{
    /// <summary>
    /// The winusb.dll, setupapi.dll and cfgmgr32.dll functions, structures and constants UsbPort uses
    /// (Windows only).
    /// </summary>
    internal static class UnsafeNativeMethods
    {
        /// <summary>
        /// Win32 codes compared with Marshal.GetLastWin32Error after a false return from a setupapi
        /// or winusb import.
        /// </summary>
        internal const int Win32ErrorSuccess = 0;
        /// <summary>
        /// The expected outcome of the size query through GetDeviceInterfaceDetail1, which fails by
        /// design and puts the needed byte count in requiredSize.
        /// </summary>
        internal const int Win32ErrorInsufficientBuffer = 122;
        /// <summary>
        /// Returned once memberIndex passes the last member of a device information set; it ends
        /// the enumeration rather than signalling a failure.
        /// </summary>
        internal const int Win32ErrorNoMoreItems = 259;
        /// <summary>
        /// An overlapped ReadPipe or WritePipe2 that returns false with this code has been queued;
        /// its result comes later through GetOverlappedResult.
        /// </summary>
        internal const int ErrorIoPending = 997;

        /// <summary>CONFIGRET value of a successful configuration manager call.</summary>
        internal const int CrSuccess = 0;

        /// <summary>
        /// USB descriptor types for GetDescriptor: 1 is the device descriptor that DescriptorIndex
        /// parses, 3 a string descriptor.
        /// </summary>
        internal const byte DescriptorTypeDevice = 1;
        internal const byte DescriptorTypeString = 3;

        /// <summary>
        /// DIGCF flags for GetClassDevs, combined with bitwise or; DeviceInterface makes the GUID
        /// an interface class and Present keeps only attached devices.
        /// </summary>
        [Flags]
        internal enum GetClassDevsFlags : uint
        {
            Present = 0x02,
            AllClasses = 0x04,
            DeviceInterface = 0x10,
        }

        /// <summary>
        /// Only the bulk type is named, so any other type from QueryPipe arrives as an unnamed
        /// value.
        /// </summary>
        internal enum PipeType
        {
            Bulk = 2,
        }

        /// <summary>
        /// Policy numbers for SetPipePolicy; both take a one-byte value, 0 or 1.
        /// </summary>
        internal enum PolicyType : uint
        {
            ShortPackageTerminate = 1,
            AutoClearStall = 2,
        }

        internal enum PnpVetoType
        {
            VetoTypeUnknown = 0,
        }

        /// <summary>SP_DEVICE_INTERFACE_DATA; its layout matches SP_DEVINFO_DATA.</summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct DeviceInterfaceData
        {
            /// <summary>
            /// Must equal the managed struct size or setupapi rejects the call; new
            /// DeviceInterfaceData() sets it, while default(DeviceInterfaceData) or a fresh array
            /// element leaves it zero.
            /// </summary>
            public uint cbSize;
            public Guid interfaceClassGuid;
            public uint flags;
            /// <summary>
            /// Pointer sized, so the struct is 28 bytes in a 32-bit process and 32 in a 64-bit one.
            /// </summary>
            public IntPtr reserved;

            public DeviceInterfaceData()
            {
                cbSize = (uint)Marshal.SizeOf<DeviceInterfaceData>();
                interfaceClassGuid = Guid.Empty;
                flags = 0;
                reserved = IntPtr.Zero;
            }

            /// <summary>
            /// Chains to the parameterless constructor so cbSize is set before the GUID is stored.
            /// </summary>
            public DeviceInterfaceData(Guid interfaceClassGuid) : this()
            {
                this.interfaceClassGuid = interfaceClassGuid;
            }
        }

        /// <summary>SP_DEVINFO_DATA.</summary>
        [StructLayout(LayoutKind.Sequential)]
        internal class DeviceInfoData
        {
            /// <summary>
            /// As a class, EnumDeviceInfo2 gets it by reference through [In, Out], and this
            /// initializer sets cbSize on every new instance.
            /// </summary>
            public uint cbSize = (uint)Marshal.SizeOf<DeviceInfoData>();
            public Guid classGuid;
            /// <summary>
            /// The device instance number that GetParent, QueryAndRemoveSubTree and
            /// ReenumerateDeviceNode take.
            /// </summary>
            public uint deviceInstance;
            public IntPtr reserved;
        }

        /// <summary>SP_DEVICE_INTERFACE_DETAIL_DATA_W with room for the device path.</summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal class DeviceInterfaceDetailData
        {
            // The fixed part is a DWORD plus one WCHAR, padded to 8 bytes on 64-bit.
            public int cbSize = IntPtr.Size == 8 ? 8 : 4 + Marshal.SystemDefaultCharSize;

            /// <summary>
            /// Inline room for 1024 UTF-16 characters including the terminator, so the marshalled
            /// block is far larger than cbSize; the buffer size given to GetDeviceInterfaceDetail2
            /// describes the whole block.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
            public string devicePath;
        }

        /// <summary>USB_INTERFACE_DESCRIPTOR.</summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct UsbInterfaceDescriptor
        {
            /// <summary>
            /// Pack = 1 keeps the nine one-byte fields at their wire offsets, nine bytes in all.
            /// </summary>
            public byte length;
            public byte descriptorType;
            public byte interfaceNumber;
            public byte alternateSetting;
            /// <summary>
            /// Pipe indexes 0 to numEndpoints - 1 are valid for QueryPipe.
            /// </summary>
            public byte numEndpoints;
            public byte interfaceClass;
            public byte interfaceSubClass;
            public byte interfaceProtocol;
            public byte interfaceIndex;
        }

        /// <summary>WINUSB_PIPE_INFORMATION.</summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct WinUsbPipeInformation
        {
            /// <summary>
            /// Default packing reproduces the native layout: 4-byte enum, id byte, one pad byte,
            /// 2-byte packet size, interval byte, three pad bytes, 12 bytes in all.
            /// </summary>
            public PipeType pipeType;
            /// <summary>
            /// Endpoint address the pipe calls take; bit 7 set marks an IN pipe, so 0x81 is IN
            /// endpoint 1 and 0x02 is OUT endpoint 2.
            /// </summary>
            public byte pipeId;
            public ushort maximumPacketSize;
            public byte interval;
        }

        /// <summary>
        /// Indexes and product id read from a USB device descriptor (USB 2.0 spec, table 9-8).
        /// </summary>
        internal class DescriptorIndex
        {
            /// <summary>
            /// Reads fixed offsets up to 16, so a shorter array throws IndexOutOfRangeException.
            /// </summary>
            public DescriptorIndex(byte[] deviceDescriptor)
            {
                // Little-endian: 0x34 at offset 10 and 0x12 at offset 11 give 0x1234.
                IdProduct = deviceDescriptor[10] | (deviceDescriptor[11] << 8);
                // String descriptor indexes for GetDescriptor with DescriptorTypeString; zero
                // means the device has no such string.
                ManufacturerIndex = deviceDescriptor[14];
                ProductIndex = deviceDescriptor[15];
                SerialNumberIndex = deviceDescriptor[16];
            }

            public int IdProduct { get; }
            public byte ManufacturerIndex { get; }
            public byte ProductIndex { get; }
            public byte SerialNumberIndex { get; }
        }

        /// <summary>A WinUSB interface handle, released through WinUsb_Free.</summary>
        internal sealed class UsbFileHandle : SafeHandleZeroOrMinusOneIsInvalid
        {
            public UsbFileHandle()
                : base(true)
            {
            }

            /// <summary>
            /// Runs at most once, only for a handle that is neither 0 nor -1, and reports Free's
            /// result.
            /// </summary>
            protected override bool ReleaseHandle()
            {
                return Free(handle);
            }
        }

        #region winusb.dll

        /// <summary>
        /// The interface handle it returns is the one every other winusb import here takes.
        /// </summary>
        [DllImport("winusb.dll", EntryPoint = "WinUsb_Initialize", SetLastError = true)]
        internal static extern bool Initialize(FileHandle deviceHandle, out UsbFileHandle interfaceHandle);

        [DllImport("winusb.dll", EntryPoint = "WinUsb_Free", SetLastError = true)]
        internal static extern bool Free(IntPtr interfaceHandle);

        [DllImport("winusb.dll", EntryPoint = "WinUsb_QueryInterfaceSettings", SetLastError = true)]
        internal static extern bool QueryInterfaceSettings(UsbFileHandle interfaceHandle, byte alternateInterfaceNumber,
            out UsbInterfaceDescriptor usbAltInterfaceDescriptor);

        /// <summary>
        /// The returned pipeId, not pipeIndex, is what the pipe calls take.
        /// </summary>
        [DllImport("winusb.dll", EntryPoint = "WinUsb_QueryPipe", SetLastError = true)]
        internal static extern bool QueryPipe(UsbFileHandle interfaceHandle, byte alternateInterfaceNumber, byte pipeIndex,
            out WinUsbPipeInformation pipeInformation);

        [DllImport("winusb.dll", EntryPoint = "WinUsb_SetPipePolicy", SetLastError = true)]
        internal static extern bool SetPipePolicy(UsbFileHandle interfaceHandle, byte pipeId, uint policyType, uint valueLength,
            byte[] value);

        /// <summary>
        /// A string descriptor comes back as a length byte, a type byte, then UTF-16LE text.
        /// </summary>
        [DllImport("winusb.dll", EntryPoint = "WinUsb_GetDescriptor", SetLastError = true)]
        internal static extern bool GetDescriptor(UsbFileHandle interfaceHandle, byte descriptorType, byte index, ushort languageId,
            byte[] buffer, uint bufferLength, out uint lengthTransferred);

        [DllImport("winusb.dll", EntryPoint = "WinUsb_ResetPipe", SetLastError = true)]
        internal static extern bool ResetPipe(UsbFileHandle interfaceHandle, byte pipeId);

        [DllImport("winusb.dll", EntryPoint = "WinUsb_AbortPipe", SetLastError = true)]
        internal static extern bool AbortPipe(UsbFileHandle interfaceHandle, byte pipeId);

        /// <summary>
        /// With an overlapped pointer the transfer count comes from GetOverlappedResult, not
        /// lengthTransferred.
        /// </summary>
        [DllImport("winusb.dll", EntryPoint = "WinUsb_ReadPipe", SetLastError = true)]
        internal static extern unsafe bool ReadPipe(UsbFileHandle interfaceHandle, byte pipeId, byte[] buffer, uint bufferLength,
            out uint lengthTransferred, NativeOverlapped* overlapped);

        [DllImport("winusb.dll", EntryPoint = "WinUsb_WritePipe", SetLastError = true)]
        internal static extern unsafe bool WritePipe2(UsbFileHandle interfaceHandle, byte pipeId, byte[] buffer, uint bufferLength,
            out uint lengthTransferred, NativeOverlapped* overlapped);

        /// <summary>
        /// Same entry point as WritePipe2; IntPtr.Zero makes the call block until the write ends,
        /// with the count in lengthTransferred.
        /// </summary>
        [DllImport("winusb.dll", EntryPoint = "WinUsb_WritePipe", SetLastError = true)]
        internal static extern bool WritePipe(UsbFileHandle interfaceHandle, byte pipeId, byte[] buffer, uint bufferLength,
            out uint lengthTransferred, IntPtr overlapped);

        /// <summary>
        /// wait = true blocks until the transfer ends; false returns at once and fails while it is
        /// still running.
        /// </summary>
        [DllImport("winusb.dll", EntryPoint = "WinUsb_GetOverlappedResult", SetLastError = true)]
        internal static extern unsafe bool GetOverlappedResult(UsbFileHandle interfaceHandle, NativeOverlapped* overlapped,
            out uint numberOfBytesTransferred, bool wait);

        #endregion

        #region setupapi.dll

        /// <summary>
        /// Returns a device information set, or -1 on failure, that DestroyDeviceInfoList releases.
        /// </summary>
        [DllImport("setupapi.dll", EntryPoint = "SetupDiGetClassDevsW", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern IntPtr GetClassDevs(ref Guid classGuid, IntPtr enumerator, IntPtr parentWindow, uint flags);

        /// <summary>
        /// Called with memberIndex 0, 1, 2 and so on until it fails with Win32ErrorNoMoreItems.
        /// </summary>
        [DllImport("setupapi.dll", EntryPoint = "SetupDiEnumDeviceInterfaces", SetLastError = true)]
        internal static extern bool EnumDeviceInterfaces(IntPtr deviceInfoSet, IntPtr deviceInfoData, ref Guid interfaceClassGuid,
            uint memberIndex, ref DeviceInterfaceData deviceInterfaceData);

        /// <summary>Size query: no detail buffer, only the required size comes back.</summary>
        [DllImport("setupapi.dll", EntryPoint = "SetupDiGetDeviceInterfaceDetailW", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool GetDeviceInterfaceDetail1(IntPtr deviceInfoSet, ref DeviceInterfaceData deviceInterfaceData,
            IntPtr deviceInterfaceDetailData, uint deviceInterfaceDetailDataSize, out uint requiredSize, IntPtr deviceInfoData);

        /// <summary>
        /// Second step after the size query: fills devicePath, failing with
        /// Win32ErrorInsufficientBuffer when the path does not fit.
        /// </summary>
        [DllImport("setupapi.dll", EntryPoint = "SetupDiGetDeviceInterfaceDetailW", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool GetDeviceInterfaceDetail2(IntPtr deviceInfoSet, ref DeviceInterfaceData deviceInterfaceData,
            [In, Out] DeviceInterfaceDetailData deviceInterfaceDetailData, uint deviceInterfaceDetailDataSize, out uint requiredSize,
            IntPtr deviceInfoData);

        /// <summary>Fills an SP_DEVINFO_DATA laid out as DeviceInterfaceData.</summary>
        [DllImport("setupapi.dll", EntryPoint = "SetupDiEnumDeviceInfo", SetLastError = true)]
        internal static extern bool EnumDeviceInfo(IntPtr deviceInfoSet, int memberIndex, ref DeviceInterfaceData deviceInfoData);

        [DllImport("setupapi.dll", EntryPoint = "SetupDiEnumDeviceInfo", SetLastError = true)]
        internal static extern bool EnumDeviceInfo2(IntPtr deviceInfoSet, uint memberIndex, [In, Out] DeviceInfoData deviceInfoData);

        [DllImport("setupapi.dll", EntryPoint = "SetupDiDestroyDeviceInfoList", SetLastError = true)]
        internal static extern bool DestroyDeviceInfoList(IntPtr deviceInfoSet);

        /// <summary>
        /// The className buffer must hold classNameSize characters; requiredSize reports the length
        /// needed.
        /// </summary>
        [DllImport("setupapi.dll", EntryPoint = "SetupDiClassNameFromGuidW", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern bool ClassNameFromGuid(ref Guid classGuid, StringBuilder className, int classNameSize,
            ref int requiredSize);

        #endregion

        #region cfgmgr32.dll

        /// <summary>
        /// No SetLastError here or below: each cfgmgr32 call is checked by comparing its result
        /// with CrSuccess.
        /// </summary>
        [DllImport("cfgmgr32.dll", EntryPoint = "CM_Get_Parent")]
        internal static extern int GetParent(out uint parentDeviceInstance, uint deviceInstance, int flags);

        /// <summary>
        /// Asks to remove the device and everything below it; on refusal vetoType and vetoName, a
        /// buffer of nameLength characters, tell why.
        /// </summary>
        [DllImport("cfgmgr32.dll", EntryPoint = "CM_Query_And_Remove_SubTreeW", CharSet = CharSet.Unicode)]
        internal static extern int QueryAndRemoveSubTree(uint ancestorDeviceInstance, out PnpVetoType vetoType,
            StringBuilder vetoName, int nameLength, int flags);

        /// <summary>
        /// Makes Plug and Play enumerate the device node again, so removed children can return.
        /// </summary>
        [DllImport("cfgmgr32.dll", EntryPoint = "CM_Reenumerate_DevNode")]
        internal static extern int ReenumerateDeviceNode(uint deviceInstance, int flags);

        #endregion
    }
}
