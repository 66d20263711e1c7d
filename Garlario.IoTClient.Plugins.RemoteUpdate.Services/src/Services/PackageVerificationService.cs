/*
 * Checks a product code against the registry service's keys. It reports whether a key exists, and
 * whether the key's DisplayVersion parses to a version lower than an offered one.
 */
using Garlario.IoTClient.Common.Services.Registry;

namespace Garlario.IoTClient.Plugins.RemoteUpdate.Services.Services
{
    /// <summary>
    /// Looks products up in the registry's uninstall entries.
    /// </summary>
    public class PackageVerificationService : IPackageVerificationService
    {
        private readonly IRegistryService _registryService;

        public PackageVerificationService(IRegistryService registryService)
        {
            _registryService = registryService;
        }

        public bool VerifyRegisteredInRegistry(string productCode)
        {
            if (!_registryService.TryGetRegistryKey(productCode, out var key))
            {
                return false;
            }

            // The key is opened only to prove it exists, so it is released at once. The
            // null-forgiving operator relies on TryGetRegistryKey setting the key whenever it
            // returns true.
            key!.Dispose();
            return true;
        }

        /// <summary>
        /// True when the product is installed with a DisplayVersion lower than the given version.
        /// </summary>
        public bool VerifyLowerVersionInstalled(string productCode, string version)
        {
            if (!_registryService.TryGetRegistryKey(productCode, out var key))
            {
                return false;
            }

            using (key)
            {
                // Versions compare part by part as numbers: an installed "1.2.0" against an
                // offered "1.10" gives 1.2.0 < 1.10, so true. A missing, non-string or unparsable
                // value (such as "5", which has no minor part) gives false.
                return Version.TryParse(key!.GetValue("DisplayVersion") as string, out var installed)
                       && Version.TryParse(version, out var offered)
                       && installed < offered;
            }
        }
    }
}
