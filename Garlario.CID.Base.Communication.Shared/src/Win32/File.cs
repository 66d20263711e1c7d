/*
 * Wraps a Win32 file handle opened through NativeMethods.CreateFile for either blocking or
 * overlapped reads and writes, with optional pacing of writes. Create or CreateEX must run first:
 * it stores FileHandle and, through InitializeOverlappedStructure, creates the events and packs
 * the native overlapped pointers that the read, write and wait calls pass on. Read double-buffers
 * through SwapFileData, handing back the buffer of the read that just finished and starting the
 * next one. Write holds a lock, waits for the previous overlapped write, then sleeps as needed so
 * traffic stays near WriteRate bytes per second.
 */
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.IO;
using System.Threading;
using System;

namespace Garlario.CID.Base.Communication.Shared.Win32
{
    [ComVisible(false)]
    public class File : IFile, IDisposable
    {
        #region private fields

        /// <summary>
        /// Set at the end of Dispose(bool) so a second Dispose call returns at once.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Total bytes read, added with Interlocked in Read and reported as CurrentReadSum.
        /// </summary>
        private int _dataReadSum;
        /// <summary>
        /// Masked tick count at which the current pacing slice started; a Write in the same tick
        /// only extends the estimate.
        /// </summary>
        private int _lastWriteTime;

        /// <summary>
        /// Held for the whole of Write, including any pacing sleep, so writes run one at a time.
        /// </summary>
        private readonly object _writeLock = new object();
        private int _dataWrittenSum;
        /// <summary>
        /// Milliseconds Write has slept for pacing, exposed as TrafficDelay.
        /// </summary>
        private int _trafficDelaySum;
        /// <summary>
        /// Bytes per second used as the divisor in Write; the default int.MaxValue makes the
        /// computed write time 0 ms for ordinary frame sizes.
        /// </summary>
        private int _allowedWriteRate;

        /// <summary>
        /// Buffer handed to the most recent ReadFile call; Read returns it and replaces it with a
        /// fresh one.
        /// </summary>
        protected FileData SwapFileData;
        /// <summary>
        /// Masked tick count by which the writes issued so far are expected to be finished; Write
        /// sleeps until it before starting a new slice.
        /// </summary>
        private int _estimatedWriteTime;
        /// <summary>
        /// Last FileData passed to Write, kept referenced while an overlapped write may still be
        /// using its pinned array, and disposed in Dispose(bool).
        /// </summary>
        private FileData _currentWriteBuffer;

        #endregion

        #region public fields

        protected readonly bool Append; // Every write operation will append the given data to the end of the file

        #endregion

        #region protected fields

        /// <summary>
        /// Null until Create or CreateEX succeeds; the native read, flush and cancel calls use it.
        /// </summary>
        protected FileHandle FileHandle;
        /// <summary>
        /// Length of each new buffer that Read allocates for the next ReadFile.
        /// </summary>
        protected readonly uint bufferSize;
        /// <summary>
        /// Bytes read since the last Write when treatWriteRateAsTrafficRate is set; Write drains it
        /// with Reset and adds it to the frame size for pacing.
        /// </summary>
        protected IntRefObj trafficCounter;
        protected readonly bool synchronous;

        /// <summary>
        /// When true, incoming bytes count against WriteRate as well as outgoing ones.
        /// </summary>
        protected bool treatWriteRateAsTrafficRate;
        /// <summary>
        /// Managed overlapped structures, packed into the native pointers below by
        /// InitializeOverlappedStructure; the pointers must be freed with Overlapped.Free, which
        /// Dispose(bool) does.
        /// </summary>
        protected Overlapped ReadOverlapped;
        protected unsafe NativeOverlapped* ReadOverlappedPointer;
        protected Overlapped WriteOverlapped;
        protected unsafe NativeOverlapped* WriteOverlappedPointer;

        #endregion

        #region constructors

        public File(string fileName, bool asynchronous, uint bufferSize)
            : this(fileName, asynchronous, bufferSize, false)
        {
        }

        /// <summary>
        /// Opens nothing: Create or CreateEX must follow before Read or Write. An asynchronous
        /// instance starts with a bufferSize swap buffer, which the first Read treats as the result
        /// of an earlier read; a synchronous one starts with an empty buffer that the first
        /// successful Read replaces.
        /// </summary>
        public File(string fileName, bool asynchronous, uint bufferSize, bool append)
        {
            Append = append;
            FileName = fileName;
            this.bufferSize = bufferSize;
            _allowedWriteRate = int.MaxValue;
            synchronous = !asynchronous;
            trafficCounter = new IntRefObj();
            // Empty placeholder so Dispose(bool) has a buffer to dispose even if Write never ran.
            _currentWriteBuffer = new FileData(0);
            SwapFileData = new FileData(asynchronous ? this.bufferSize : 0);
            ReadOverlapped = new Overlapped();
            WriteOverlapped = new Overlapped();
        }

        #endregion

        #region public properties

        /// <summary>
        /// True when the instance was built with asynchronous set.
        /// </summary>
        public bool Overlapped => !synchronous;

        public int WriteRate
        {
            get => _allowedWriteRate;
            set
            {
                // Values below 1 are rejected, which also keeps the division in Write from
                // dividing by zero.
                if (value < 1)
                {
                    throw new ArgumentOutOfRangeException("value", "Write rate must be positive");
                }
                _allowedWriteRate = value;
            }
        }

        public uint TrafficDelay => (uint)_trafficDelaySum;

        public uint CurrentWriteSum => (uint) _dataWrittenSum;

        public uint CurrentReadSum => (uint) _dataReadSum;

        public string FileName { get; protected set; }

        #endregion

        #region public functions

        public void Create(FileAccess desiredAccess, FileShare shareMode, FileMode creationDisposition)
        {
            // Requests FileOptions.Asynchronous only for asynchronous instances, so the handle's
            // mode matches the overlapped or blocking paths in Read and Write.
            CreateEX(desiredAccess, shareMode, IntPtr.Zero, creationDisposition, synchronous ? 0 : FileOptions.Asynchronous, IntPtr.Zero);
        }

        /// <summary>
        /// Opens the handle with the raw CreateFile arguments, then prepares the overlapped
        /// structures; the handle is stored only after it proves valid.
        /// </summary>
        public void CreateEX(FileAccess desiredAccess, FileShare shareMode, IntPtr securityAttributes, FileMode creationDisposition, FileOptions options, IntPtr templateFileHandle)
        {
            var newFileHandle = NativeMethods.CreateFile(FileName,
                desiredAccess,
                shareMode,
                securityAttributes,
                creationDisposition,
                options,
                templateFileHandle);

            if (newFileHandle.IsInvalid || newFileHandle.IsClosed)
            {
                // The failed handle is released before throwing; the exception built by
                // GetException reads the last Win32 error.
                newFileHandle.Dispose();
                throw GetException();
            }
            FileHandle = newFileHandle;
            // Must run after FileHandle is set and before the first Read or Write, which pass the
            // packed pointers it creates.
            InitializeOverlappedStructure();
        }

        /// <summary>
        /// In asynchronous mode the data returned comes from the read started by the previous call:
        /// it waits for that read, records its size, then starts the next read into a new buffer.
        /// In synchronous mode the ReadFile issued in this call blocks and its own buffer is
        /// returned.
        /// </summary>
        public unsafe FileData Read()
        {
            int lastWin32Error;

            if (!synchronous) //for async read
            {
                // Blocks until the pending read completes; MoreData means the buffer filled with
                // more waiting, so the data is kept and Size stays as it was.
                if (!GetOverlappedResult(ReadOverlappedPointer, out var sizeRead, true))
                {
                    lastWin32Error = Marshal.GetLastWin32Error();
                    // check if getOverlappedResult returned a different rc than ERROR_MORE_DATA
                    if (lastWin32Error != (int)Win32Error.MoreData)
                    {
                        throw GetException((uint)lastWin32Error);
                    }
                }
                else
                {
                    SwapFileData.Size = sizeRead;
                }
                // Counted for both a clean completion and a MoreData result.
                Interlocked.Add(ref _dataReadSum, (int)SwapFileData.Size);
            }

            var fileData = SwapFileData;

            // reassign swap buffer and read again
            SwapFileData = new FileData(bufferSize);

            if (treatWriteRateAsTrafficRate) // we need the file access informed for traffic calculation
            {
                trafficCounter.Add((int)fileData.Size); //File size might be different each time we read
            }

            if (Append) // We must increase the offset for using an append file called on serial/USB we get HandleEOF if we set it to -1.
            {
                // Example: offset 0 and a 100-byte result move the next read to offset 100.
                ReadOverlapped.OffsetLow += (int)fileData.Size;
            }

            // The out argument writes the byte count straight into the new buffer's Size. On
            // immediate success a synchronous read returns that buffer at once, while an
            // asynchronous one still returns the previous buffer and leaves this one for the next
            // call.
            if (ReadFile(SwapFileData, out SwapFileData.Size, ReadOverlappedPointer))
            {
                if (synchronous) //Last read was synchronous, we'll return it at once
                {
                    fileData = SwapFileData;
                    Interlocked.Add(ref _dataReadSum, (int)fileData.Size);
                }
                return fileData;
            }
            
            // IoPending is the normal outcome of an overlapped read and falls through to return
            // the previous buffer; MoreData and HandleEof return the new buffer without throwing;
            // any other error throws.
            lastWin32Error = Marshal.GetLastWin32Error();
            if (lastWin32Error != (int)Win32Error.IoPending)
            {
                if (lastWin32Error == (int)Win32Error.MoreData || lastWin32Error == (int)Win32Error.HandleEof) // data available return immediately
                {
                    fileData = SwapFileData;
                }
                else
                {
                    throw GetException((uint)lastWin32Error);
                }
            }
            // return last data in case of ERROR_IO_PENDING
            return fileData;
        }

        /// <summary>
        /// Returns the bytes confirmed written: the count of the previous overlapped write, plus
        /// this frame's count if WriteFile completes immediately; a pending write's count is
        /// reported by the next call.
        /// </summary>
        public unsafe uint Write(FileData fileData)
        {
            // concurrent write operations must not overlap
            lock (_writeLock)
            {
                uint writeTrafficCount = 0;
                // Expected transfer time in ms of the bytes read since the last write plus this
                // frame. Example: WriteRate 9600, counter 0 and a 96-byte frame give (0 + 96) *
                // 1000 / 9600 = 10 ms. Reset zeroes the counter, so each read byte is charged
                // once.
                var writeTime = (trafficCounter.Reset() + (int)fileData.Size) * 1000 / _allowedWriteRate;

                if (!synchronous) //for async write, check if last write was done
                {
                    // Waits for the previous overlapped write to finish and takes its byte count.
                    if (!GetOverlappedResult(WriteOverlappedPointer, out writeTrafficCount, true)) // wait for last write to be completed
                    {
                        throw GetException();
                    }
                }

                // Environment.TickCount turns negative after int.MaxValue milliseconds; masking
                // off the sign bit keeps now non-negative, and while it is negative the estimate
                // is reset to the masked value so a stale estimate causes no long sleep.
                var now = Environment.TickCount;
                var tickCountWrapped = now < 0;
                now = now & int.MaxValue;
                if (tickCountWrapped)
                {
                    Interlocked.Exchange(ref _estimatedWriteTime, now);
                }

                if (now == _lastWriteTime) // last communication took place in the same time slice
                {
                    // Several writes in one tick stack their times onto the estimate without
                    // sleeping; the next write in a later tick pays the accumulated delay.
                    Interlocked.Add(ref _estimatedWriteTime, writeTime);
                }
                else
                {
                    int delay;
                    // Example: estimate 1050 and now 1000 give delay 50; the writer sleeps 50 ms,
                    // the slice restarts at 1050 and the estimate becomes 1050 plus writeTime.
                    if ((delay = _estimatedWriteTime - now) > 0)
                    {
                        // wait for completion of the estimated time slice
                        now += delay;
                        _trafficDelaySum += delay;
                        Interlocked.Exchange(ref _estimatedWriteTime, now + writeTime);
                        // The sleep happens while holding _writeLock, so other writers wait too.
                        Thread.Sleep(delay);
                    }
                    else
                    {
                        // estimate the end of the new time slice
                        Interlocked.Exchange(ref _estimatedWriteTime, now + writeTime);
                    }
                    // The slice start is the time the write actually begins, after any sleep.
                    Interlocked.Exchange(ref _lastWriteTime, now);
                }
                _currentWriteBuffer = fileData;
                // Counted before WriteFile runs, so a write that then throws is still included.
                Interlocked.Add(ref _dataWrittenSum, (int)fileData.Size);

                // WriteFile's out argument overwrites fileData.Size with the bytes written; the
                // saved length restores it when the call does not complete at once, so the
                // caller's object keeps its length.
                var currentWriteSize = fileData.Size;
                if (!WriteFile(FileHandle, _currentWriteBuffer, out fileData.Size, WriteOverlappedPointer))
                {
                    fileData.Size = currentWriteSize;
                    var lastWin32Error = Marshal.GetLastWin32Error();
                    if (lastWin32Error != (int)Win32Error.IoPending)
                    {
                        throw GetException((uint)lastWin32Error);
                    }

                    // Pending write: only the previous write's bytes are reported now.
                    return writeTrafficCount;
                }
                // current write is done
                // return the amount of bytes written from last write                   
                return fileData.Size + writeTrafficCount;
            }
        }

        // Flushes all remaining data and returns only if all data is send
        public void Flush()
        {
            // Blocks until buffered data is written out; failure throws with the last Win32 error.
            if (!NativeMethods.FlushFileBuffers(FileHandle))
            {
                throw GetException();
            }
        }

        /// <summary>
        /// Cancels all pending data read and write operations.
        /// </summary>
        public virtual void Cancel()
        {
            // Returns without checking CancelIo's result.
            NativeMethods.CancelIo(FileHandle);
        }

        public virtual void Close()
        {
            try
            {
                if (FileHandle != null && !FileHandle.IsClosed)
                {
                    FileHandle.Close();
                }
            }
            catch (Win32FileException)
            {
                // Do nothing, the FileHandle will be closed later in Dispose
            }

            // Event handles are closed and zeroed, so a repeated Close or a later Dispose does not
            // close them twice. The packed native overlapped pointers stay allocated until
            // Dispose(bool).
            if (ReadOverlapped.EventHandleIntPtr != IntPtr.Zero)
            {
                NativeMethods.CloseHandle(ReadOverlapped.EventHandleIntPtr);
                ReadOverlapped.EventHandleIntPtr = IntPtr.Zero;
            }

            if (WriteOverlapped.EventHandleIntPtr != IntPtr.Zero)
            {
                NativeMethods.CloseHandle(WriteOverlapped.EventHandleIntPtr);
                WriteOverlapped.EventHandleIntPtr = IntPtr.Zero;
            }
        }

        #endregion

        #region protected functions
        /// <summary>
        /// Virtual wrappers around the native calls so a derived class can replace the device
        /// access; each transfers up to data.Size bytes of the pinned array.
        /// </summary>
        protected unsafe virtual bool ReadFile(FileData data, out uint read, NativeOverlapped* readNativeOverlapped)
        {
            return NativeMethods.ReadFile(FileHandle, data.Data, data.Size, out read, readNativeOverlapped);
        }

        protected virtual unsafe bool GetOverlappedResult(NativeOverlapped* nativeOverlapped, out uint bytesTransferred, bool wait)
        {
            return NativeMethods.GetOverlappedResult(FileHandle, nativeOverlapped, out bytesTransferred, wait);
        }

        protected virtual unsafe bool WriteFile(FileHandle fileHandle, FileData data, out uint writtenSize, NativeOverlapped* writeNativeOverlapped)
        {
            
            return NativeMethods.WriteFile(fileHandle, data.Data, data.Size, out writtenSize, writeNativeOverlapped);
        }

        /// <summary>
        /// Uses the last Win32 error, so it must be called right after the failing native call.
        /// </summary>
        protected virtual Win32FileException GetException()
        {
            return new Win32FileException();
        }

        protected virtual Win32FileException GetException(uint errorCode)
        {
            return new Win32FileException(errorCode);
        }

        /// <summary>
        /// Combines the last Win32 error with a caller-supplied message prefix.
        /// </summary>
        protected virtual Win32FileException GetException(string message)
        {
            return new Win32FileException(Marshal.GetLastWin32Error(), message);
        }

        /// <summary>
        /// For asynchronous handles, creates one manual-reset event per direction, signaled at
        /// start unless initialState is false, and throws if either cannot be created; synchronous
        /// handles get no event. Packing pins the Overlapped objects and yields the native
        /// pointers, each of which must later be freed by Overlapped.Free.
        /// </summary>
        protected unsafe void InitializeOverlappedStructure(bool initialState = true)
        {
            if (!synchronous)
            {
                ReadOverlapped.EventHandleIntPtr = NativeMethods.CreateEvent(IntPtr.Zero, true, initialState, null);
                if (ReadOverlapped.EventHandleIntPtr == IntPtr.Zero)
                {
                    throw GetException();
                }

                WriteOverlapped.EventHandleIntPtr = NativeMethods.CreateEvent(IntPtr.Zero, true, initialState, null);
                if (WriteOverlapped.EventHandleIntPtr == IntPtr.Zero)
                {
                    throw GetException();
                }
            }
            else //We don't need lpOverlapped in synchronous handles
            {
                ReadOverlapped.EventHandleIntPtr = IntPtr.Zero;
                WriteOverlapped.EventHandleIntPtr = IntPtr.Zero;
            }

            if (Append) // If we append on write we must set the offset to -1
            {
                WriteOverlapped.OffsetLow = -1;
                WriteOverlapped.OffsetHigh = -1;
            }

            ReadOverlappedPointer = ReadOverlapped.Pack(null, null);
            WriteOverlappedPointer = WriteOverlapped.Pack(null, null);
        }

        #endregion

        #region cleanup

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// With disposeManagedResources true it closes handles and disposes FileHandle and both
        /// buffers; the native overlapped pointers are freed in either case and nulled.
        /// </summary>
        protected unsafe virtual void Dispose(bool disposeManagedResources)
        {
            // process only if mananged and unmanaged resources have
            // not been disposed of.
            if (_disposed)
            {
                return;
            }

            if (disposeManagedResources)
            {
                // dispose managed resources
                Close();
                FileHandle?.Dispose();
                SwapFileData?.Dispose();
                _currentWriteBuffer?.Dispose();
            }
            // dispose unmanaged resources
            if (ReadOverlappedPointer != null)
            {
                System.Threading.Overlapped.Free(ReadOverlappedPointer);
                ReadOverlappedPointer = null;
            }
            if (WriteOverlappedPointer != null)
            {
                System.Threading.Overlapped.Free(WriteOverlappedPointer);
                WriteOverlappedPointer = null;
            }
            _disposed = true;
        }

        #endregion

        #endregion
    }
}
