/*
 * Wraps the Windows Installer. InstallAsync runs the configured installer executable on a
 * package's downloaded file and maps its exit code, while the other members query msi.dll through
 * P/Invoke for MSI properties and installed products. Registry checks and version comparisons are
 * delegated to IPackageVerificationService.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using Garlario.IoTClient.Plugins.RemoteUpdate.Services.Domain;
using Garlario.MAP.Contracts.Services.Logging;
using Microsoft.Extensions.Configuration;

namespace Garlario.IoTClient.Plugins.RemoteUpdate.Services.Services
{
    /// <summary>
    /// Installs packages with the Windows Installer program (setting RemoteUpdate:MsiexecPath, else msiexec) and reads
    /// MSI data through msi.dll.
    /// </summary>
    public class InstallPackageService : IInstallPackageService
    {
        /// <summary>
        /// Passed as the options of MsiOpenPackageEx in GetMsiProperty.
        /// </summary>
        private const uint MsiOpenPackageFlagsIgnoreMachineState = 1;
        private readonly IPackageVerificationService _packageVerificationService;
        private readonly ILoggingChannel _loggingChannel;
        private readonly string _msiexecPath;

        public InstallPackageService(IPackageVerificationService packageVerificationService, IConfiguration configuration,
            ILoggingChannelFactory channelFactory)
        {
            _packageVerificationService = packageVerificationService;
            _msiexecPath = configuration["RemoteUpdate:MsiexecPath"] ?? "msiexec";
            _loggingChannel = channelFactory.CreateChannel(typeof(InstallPackageService));
        }

        /// <summary>
        /// Runs a quiet install of the downloaded file; the installer's exit code gives the status (0, 1641, 3010, else Fail).
        /// </summary>
        public async Task<InstallStatus> InstallAsync(RemoteUpdatePackage package)
        {
            // The file is installed with /i and without any user interface via /qn, and FilePath
            // must already be set by the download. Because UseShellExecute is false, the installer
            // is started directly, with each argument passed separately.
            using var process = Process.Start(new ProcessStartInfo(_msiexecPath, new[] { "/i", package.FilePath!, "/qn" }) { UseShellExecute = false })!;
            await process.WaitForExitAsync();
            _loggingChannel.Log(() => $"Installer of package {package.Id} exited with {process.ExitCode}", Severity.Informational);
            // An exit code with no matching InstallStatus member is reported as Fail rather than
            // cast to an undefined value.
            return Enum.IsDefined(typeof(InstallStatus), process.ExitCode) ? (InstallStatus)process.ExitCode : InstallStatus.Fail;
        }

        /// <summary>
        /// A package whose product is already registered (e.g. installed before a reboot) is not installed again.
        /// </summary>
        public Task<InstallStatus> HandleInProgressInstallationAsync(RemoteUpdatePackage package)
        {
            // The registry check runs first, so a registered product returns Success without
            // starting a process.
            return PackageRegisteredInRegistry(package) ? Task.FromResult(InstallStatus.Success) : InstallAsync(package);
        }

        public string GetMsiProperty(string msiFile, string property)
        {
            // A non-zero result means the package could not be opened, and no handle is held.
            if (MsiOpenPackageEx(msiFile, MsiOpenPackageFlagsIgnoreMachineState, out var packageHandle) != 0)
            {
                return string.Empty;
            }

            var buffer = new StringBuilder(256);
            var length = buffer.Capacity;
            // length is passed in and out, starting at the 256-character buffer size; a property
            // longer than that makes the call fail, and an empty string is returned.
            var result = MsiGetProperty(packageHandle, property, buffer, ref length);
            MsiCloseHandle(packageHandle);
            return result == 0 ? buffer.ToString() : string.Empty;
        }

        public bool PackageRegisteredInRegistry(RemoteUpdatePackage package) =>
            _packageVerificationService.VerifyRegisteredInRegistry(package.ProductCode ?? string.Empty);

        /// <summary>
        /// Finds the product already installed under the package's upgrade code, then lets the
        /// verifier compare it with the package's version; a missing code or version is passed on
        /// as an empty string.
        /// </summary>
        public bool PackageLowerVersionInstalled(RemoteUpdatePackage package) =>
            _packageVerificationService.VerifyLowerVersionInstalled(
                GetProductCodeOfAlreadyInstalledPackage(package.UpgradeCode ?? string.Empty), package.Version ?? string.Empty);

        public string GetProductCodeOfAlreadyInstalledPackage(string upgradeCode)
        {
            // 39 characters: a braced GUID product code and the terminating null.
            var buffer = new StringBuilder(39);
            // Index 0 takes only the first related product; any non-zero result, including none
            // found, gives an empty string.
            return MsiEnumRelatedProducts(upgradeCode, 0, 0, buffer) == 0 ? buffer.ToString() : string.Empty;
        }

        [DllImport("msi.dll", CharSet = CharSet.Unicode)]
        private static extern uint MsiEnumRelatedProducts(string upgradeCode, int reserved, int productIndex, StringBuilder productBuffer);

        [DllImport("msi.dll", CharSet = CharSet.Unicode)]
        private static extern uint MsiOpenPackageEx(string packagePath, uint options, out IntPtr package);

        [DllImport("msi.dll", CharSet = CharSet.Unicode)]
        private static extern uint MsiGetProperty(IntPtr install, string name, StringBuilder value, ref int length);

        [DllImport("msi.dll")]
        private static extern uint MsiCloseHandle(IntPtr handle);
    }
}
