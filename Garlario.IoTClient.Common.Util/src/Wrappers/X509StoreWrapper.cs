using System.Security.Cryptography.X509Certificates;

namespace Garlario.IoTClient.Common.Util.Wrappers
{
    /// <inheritdoc />
    /// <summary>
    /// Allows for a proper mock of the class <see cref="X509Store" />.
    /// </summary>
    public class X509StoreWrapper : IX509Store, System.IDisposable
    {
        private readonly X509Store _currentWrappedStore;

        /// <summary>
        /// Use this constructor to wrap an instance of <see cref="X509Store" />.
        /// </summary>
        /// <param name="storeName">Specifies the name of the X.509 certificate store to open.</param>
        /// <param name="storeLocation">Specifies the location for the X.509 certificate store.</param>
        public X509StoreWrapper(StoreName storeName, StoreLocation storeLocation)
        {
            // The wrapper owns this store. It is created here but not opened, so callers must call
            // Open before reading Certificates.
            _currentWrappedStore = new X509Store(storeName, storeLocation);
        }

        /// <inheritdoc />
        public X509Certificate2Collection Certificates => _currentWrappedStore.Certificates;

        /// <inheritdoc />
        public void Open(OpenFlags openFlags)
        {
            _currentWrappedStore.Open(openFlags);
        }

        /// <inheritdoc />
        public void Dispose()
        {
            Dispose(true);
            // Keeps a finalizer added by a derived type from running after explicit disposal.
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only managed cleanup happens here, so the finalizer path (disposing false) has nothing
        /// to release.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            _currentWrappedStore?.Dispose();
        }
    }
}
