/*
 * Factory contract that opens an IX509Store for a given store name and location.
 */
using System.Security.Cryptography.X509Certificates;

namespace Garlario.IoTClient.Common.Util.Wrappers
{
    public interface IX509StoreFactory
    {
        IX509Store CreateStore(StoreName storeName, StoreLocation storeLocation);
    }
}
