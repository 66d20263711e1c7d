/*
 * FileData pairs a byte array with a byte count and pins the array with a GCHandle so native
 * overlapped calls can keep using its address until Dispose or the finalizer releases it.
 * IntRefObj is an atomically updated counter that File.Read adds to and File.Write drains.
 * FileDataFactory wraps a message in a five-byte header.
 */
using System.Threading;
using System.Runtime.InteropServices;
using System;

namespace Garlario.CID.Base.Communication.Shared.Win32
{
    public class IntRefObj
    {
        private int _value;

        public void Add(int value)
        {
            Interlocked.Add(ref _value, value);
        }

        /// <summary>
        /// Returns the accumulated value and zeroes it in one atomic step, so no concurrent Add is
        /// lost.
        /// </summary>
        public int Reset()
        {
            return Interlocked.Exchange(ref _value, 0);
        }

        public int Value
        {
            get
            {
                return _value;
            }
        }
    }

    public class FileData : IDisposable
    {
        /// <summary>
        /// Public field so native calls can write the transferred byte count into it as an out
        /// argument; it may be smaller than Data.Length.
        /// </summary>
        public uint Size;
        public byte[] Data;

        private bool _disposed;

        private GCHandle _dataGcHandle;
        private GCHandle _sizeGcHandle;
        // Instance Properties
        public bool HasData => Size > 0 && Data.Length >= Size;

        // Constructor
        public FileData(uint size)
        {
            // A zero size gives an empty array and HasData false.
            Data = new byte[size];
            Size = size;
            _dataGcHandle = GCHandle.Alloc(Data, GCHandleType.Pinned);
            _sizeGcHandle = GCHandle.Alloc(Size, GCHandleType.Pinned);
        }

        public FileData(byte[] buffer)
            : this(buffer, (uint)buffer.Length)
        {
        }

        /// <summary>
        /// The size is not checked against buffer.Length; HasData reports false when it exceeds it.
        /// </summary>
        public FileData(byte[] buffer, uint size)
        {
            Data = buffer;
            Size = size;
            _dataGcHandle = GCHandle.Alloc(Data, GCHandleType.Pinned);
            _sizeGcHandle = GCHandle.Alloc(Size, GCHandleType.Pinned);
        }

        #region IDisposable Members

        ~FileData()
        {
            // Releases the pins when Dispose was never called, so the array does not stay pinned.
            Dispose(false);
            Data = null;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposeManagedResources)
        {
            // process only if mananged and unmanaged resources have
            // not been disposed of.
            if (_disposed)
            {
                return;
            }

            // Release the handle to the data & size.
            if (_dataGcHandle.IsAllocated)
            {
                _dataGcHandle.Free();
            }
            if (_sizeGcHandle.IsAllocated)
            {
                _sizeGcHandle.Free();
            }
            _disposed = true;
        }

        #endregion
    }

    public static class FileDataFactory
    {
        /// <summary>
        /// Packs the given data in a communication frame
        /// </summary>
        public static FileData Pack(byte messageType, byte functionId, short moduleId, byte seqNr, byte[] message)
        {
            bool expanded = false;

            // The header holds a length byte, messageType, functionId in the high four bits of
            // byte 2 with moduleId's high byte added, moduleId's low byte, and seqNr; the payload
            // follows at offset 5. A 59-byte message makes frameLen 64, a multiple of 64, so the
            // packet gets 65 bytes with packet[64] set to 1.
            int frameLen = message.Length + 5;
            if (((frameLen) % 64) == 0)
            {
                expanded = true;
            }
            
            var packet = new byte[frameLen + (expanded ? 1 : 0)];
            packet[0] = (byte)(frameLen);
            packet[1] = messageType;
            // Example: functionId 3 and moduleId 0x0102 give byte 2 = 0x30 + 0x01 = 0x31 and byte
            // 3 = 0x02.
            packet[2] = (byte)(functionId << 4);
            packet[2] += (byte)(moduleId >> 8);
            packet[3] = (byte)(moduleId & 0xff);
            packet[4] = seqNr;
            message.CopyTo(packet, 5);            
            if (expanded)
            {
                packet[frameLen] = 1;
            }

            return new FileData(packet);
        }
    }
}
