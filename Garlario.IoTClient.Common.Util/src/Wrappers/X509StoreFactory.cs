/*
 * Creates a new X509StoreWrapper for the requested store name and location on each call; the
 * caller opens and disposes it, as ServerConfigurationProvider does.
 */
using System.Security.Cryptography.X509Certificates;

namespace Garlario.IoTClient.Common.Util.Wrappers
{
    /// <summary>
    /// Type for using X509Store.
    /// </summary>
    public class X509StoreFactory : IX509StoreFactory
    {
        /// <inheritdoc />
        public IX509Store CreateStore(StoreName storeName, StoreLocation storeLocation)
        {
            return new X509StoreWrapper(storeName, storeLocation);
        }
    }
}
