using System;
using System.Collections.Concurrent;
using System.Threading;
using Garlario.MAP.Services.Logging.Service;

namespace Garlario.MAP.Services.Logging.Service.Queueing
{
    /// <summary>
    ///     Generic implementation of producer consumer pattern using <see cref="BlockingCollection{T}"/>.
    /// </summary>
    internal class SynchronisedQueue<T> : IDisposable
        where T : class
    {
        private readonly Action<T> _onNext;
        private readonly BlockingCollection<T> _blockingCollection = new BlockingCollection<T>();
        private readonly Thread _processQueueThread;

        /// <summary>
        ///     Creates wrapper around <see cref="BlockingCollection{T}"/> and initiates the processing of the queue.
        /// </summary>
        /// <param name="onNext"> Item processing behviour </param>
        public SynchronisedQueue(Action<T> onNext)
        {
            if (onNext == null)
            {
                throw new ArgumentNullException(nameof(onNext));
            }

            _onNext = onNext;

            // A background thread does not keep the process alive; any items still queued at exit
            // are lost unless Dispose is called.
            _processQueueThread = new Thread(ProcessQueue) {IsBackground = true};
            _processQueueThread.Start();
        }

        /// <summary>
        ///     Disposes the queue and waits for the queue thread to finish.
        /// </summary>
        public void Dispose()
        {
            // Once adding is complete, the worker drains the remaining items and exits; Join waits
            // for that, so Dispose blocks until the queue is empty.
            _blockingCollection.CompleteAdding();
            _processQueueThread.Join();
            _blockingCollection?.Dispose();
        }

        /// <summary>
        ///     Enqueues the specified item and unblocks <see cref="ProcessQueue"/> thread.
        /// </summary>
        /// <param name="item">item to be processed </param>
        public void Add(T item)
        {
            _blockingCollection.Add(item);
        }

        private void ProcessQueue(object state)
        {
            while (!_blockingCollection.IsCompleted)
            {
                try
                {
                    // Take throws InvalidOperationException when the collection is completed while
                    // it is waiting, which ends the loop. An exception thrown by _onNext, however,
                    // ends the worker thread.
                    var item = _blockingCollection.Take();
                    _onNext.Invoke(item);
                }
                catch (InvalidOperationException)
                {
                    //expected when BlockingCollection.IsCompleted becomes true
                    break;
                }
            }
        }
    }
}
