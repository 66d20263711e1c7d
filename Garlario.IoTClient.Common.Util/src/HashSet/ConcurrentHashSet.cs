/*
 * Thread-safe set that wraps a HashSet<T> and runs every operation under one private lock. Callers
 * get a List copy rather than the live set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Garlario.IoTClient.Common.Util.HashSet
{
    public class ConcurrentHashSet<T> : IDisposable
    {
        #region Fields

        #endregion

        #region CTor

        public ConcurrentHashSet()
        {
            
        }

        #endregion

        #region Methods

        /// <summary>
        /// A duplicate item is silently ignored, because the bool from HashSet.Add is discarded.
        /// </summary>
        public void Add(T item)
        {
            lock (_lock)
            {
                _hashSet.Add(item);
            }
        }

        /// <summary>
        /// Removing an item that is not present does nothing.
        /// </summary>
        public void Remove(T item)
        {
            lock (_lock)
            {
                _hashSet.Remove(item);
            }
        }

        public void Clear()
        {
            lock (_lock)
            {
                _hashSet.Clear();
            }
        }

        public List<T> ToList()
        {
            lock (_lock)
            {
                // Builds the copy while holding the lock, so callers can iterate it without racing
                // writers.
                return _hashSet.ToList();
            }
        }

        public bool Any()
        {
            lock (_lock)
            {
                return _hashSet.Any();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// Clears the set only on an explicit Dispose call.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            lock (_lock)
            {
                _hashSet.Clear();
            }
        }

        private readonly HashSet<T> _hashSet = new HashSet<T>();
        /// <summary>
        /// This single lock guards all access to the set.
        /// </summary>
        private readonly object _lock = new object();
    }
}
