/*
 * Checks by product code whether a package is registered and whether a lower version is installed.
 */
using Garlario.MAP.Common.Units.Guards;

namespace Garlario.IoTClient.Plugins.RemoteUpdate.Services.Services
{
    public interface IPackageVerificationService
    {
        bool VerifyRegisteredInRegistry([NotNull] string productCode);

        bool VerifyLowerVersionInstalled([NotNull] string productCode, [NotNull] string version);
    }
}
