/*
 * Drives one update package through its statuses, which are kept by the monitor service. The
 * RemoteUpdate topic brings JSON, which is stored as Available and then downloaded in the
 * background: Downloading, then Failed, Completed or ReadyForUpdate. The notified topic sets
 * StandBy. The install topic sets the package stored in the monitor to InProgress and installs it
 * in the background, ending in Completed, Failed or still InProgress. Every change is written
 * through UpdatePackage before the next step runs. That lets the constructor resume an install the
 * stored status still shows as InProgress.
 */
using Garlario.IoTClient.Common.Contracts;
using Garlario.IoTClient.Plugins.RemoteUpdate.Services.Domain;
using Garlario.MAP.Contracts.Services.Logging;
using Newtonsoft.Json;

namespace Garlario.IoTClient.Plugins.RemoteUpdate.Services.Services
{
    /// <summary>
    /// Follows a package from the cloud's RemoteUpdate message through download and verification (ReadyForUpdate),
    /// the client's notification (StandBy) and its install request to the installer's result.
    /// </summary>
    public class RemoteUpdateService : IRemoteUpdateService
    {
        private readonly IMonitorRemoteUpdateService _monitorRemoteUpdateService;
        private readonly IDownloadPackageService _downloadPackageService;
        private readonly IInstallPackageService _installPackageService;
        private readonly ILoggingChannel _loggingChannel;

        public RemoteUpdateService(IMessageBus messageBus, IMonitorRemoteUpdateService monitorRemoteUpdateService,
            IDownloadPackageService downloadPackageService, IInstallPackageService installPackageService,
            ILoggingChannelFactory channelFactory)
        {
            _monitorRemoteUpdateService = monitorRemoteUpdateService;
            _downloadPackageService = downloadPackageService;
            _installPackageService = installPackageService;
            _loggingChannel = channelFactory.CreateChannel(typeof(RemoteUpdateService));

            messageBus.Subscribe("RemoteUpdate", OnRemoteUpdateMessage);
            messageBus.Subscribe(nameof(MessageTopicName.NotifiedRemoteUpdatePackage), OnPackageNotified);
            messageBus.Subscribe(nameof(MessageTopicName.InstallRemoteUpdatePackage), OnInstallPackage);

            // An installation that was in progress when the client stopped (e.g. for a reboot) is finished now.
            var package = _monitorRemoteUpdateService.GetPackage();
            if (package.Status == RemoteUpdateStatus.InProgress)
            {
                // The constructor does not wait for the resumed install; its result reaches the
                // monitor through InstallPackageAsync.
                Task.Run(() => InstallPackageAsync(package));
            }
        }

        public async Task<bool> DownloadPackageAsync(RemoteUpdatePackage package)
        {
            package.Status = RemoteUpdateStatus.Downloading;
            // Downloading is stored before the wait, so anyone reading the monitor sees the
            // package is being fetched.
            _monitorRemoteUpdateService.UpdatePackage(package);
            // On a failed download the registry is not consulted; the package ends as Failed and
            // the caller gets false.
            if (!await _downloadPackageService.DownloadAsync(package))
            {
                package.Status = RemoteUpdateStatus.Failed;
                _monitorRemoteUpdateService.UpdatePackage(package);
                return false;
            }

            // A product that is already installed needs no update.
            package.Status = _installPackageService.PackageRegisteredInRegistry(package)
                ? RemoteUpdateStatus.Completed
                : RemoteUpdateStatus.ReadyForUpdate;
            // For example, if the product code already has a registry entry, the package goes
            // straight to Completed and never reaches StandBy or an install request.
            _monitorRemoteUpdateService.UpdatePackage(package);
            return true;
        }

        /// <summary>
        /// Success completes the package, a failure fails it; after a reboot request it stays InProgress until the
        /// next start finds the product registered.
        /// </summary>
        public async Task<bool> InstallPackageAsync(RemoteUpdatePackage package)
        {
            // The mapping sends any result other than Success or Fail to InProgress. Because that
            // status is stored, the constructor retries the install on the next start.
            var result = await _installPackageService.HandleInProgressInstallationAsync(package);
            package.Status = result switch
            {
                InstallStatus.Success => RemoteUpdateStatus.Completed,
                InstallStatus.Fail => RemoteUpdateStatus.Failed,
                _ => RemoteUpdateStatus.InProgress
            };
            _monitorRemoteUpdateService.UpdatePackage(package);
            _loggingChannel.Log(() => $"Installation of package {package.Id}: {result}", Severity.Informational);
            // Both Success and the pending case return true; only Fail returns false.
            return result != InstallStatus.Fail;
        }

        private void OnRemoteUpdateMessage(object message)
        {
            // The message's ToString text is parsed as JSON. Any status in that JSON is
            // overwritten with Available below.
            var package = JsonConvert.DeserializeObject<RemoteUpdatePackage>(message.ToString()!)!;
            package.Status = RemoteUpdateStatus.Available;
            _monitorRemoteUpdateService.UpdatePackage(package);
            // The download runs in the background, so the bus handler returns without waiting for
            // it.
            Task.Run(() => DownloadPackageAsync(package));
        }

        private void OnPackageNotified(object message)
        {
            // Unlike the RemoteUpdate topic, this topic carries the package object itself, which
            // is cast directly.
            var package = (RemoteUpdatePackage)message;
            package.Status = RemoteUpdateStatus.StandBy;
            _monitorRemoteUpdateService.UpdatePackage(package);
        }

        private void OnInstallPackage(object message)
        {
            var package = _monitorRemoteUpdateService.GetPackage();
            // Only the Id is taken from the message; the stored package is the one installed. The
            // request is dropped with a warning when the Ids differ or the stored package has no
            // FilePath.
            if (package.Id != ((RemoteUpdatePackage)message).Id || package.FilePath is null)
            {
                _loggingChannel.Log(() => $"Install request for unknown package {((RemoteUpdatePackage)message).Id}", Severity.Warning);
                return;
            }

            package.Status = RemoteUpdateStatus.InProgress;
            // InProgress is stored before the install starts, so a restart during the install
            // resumes it through the constructor.
            _monitorRemoteUpdateService.UpdatePackage(package);
            Task.Run(() => InstallPackageAsync(package));
        }
    }
}
