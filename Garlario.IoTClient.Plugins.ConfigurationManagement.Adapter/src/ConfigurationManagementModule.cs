/*
 * Pushes hardware, software, QC and operating-system configuration data once when the module is
 * constructed, then again every day from a timer. A shared Send routine runs the senders in a
 * fixed order and logs after each one. The timer keeps firing until Dispose releases it. Because
 * the first round runs inside the constructor, resolving the singleton is what starts the whole
 * cycle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Garlario.IoTClient.Plugins.ConfigurationManagement.Adapter.QcData;
using Garlario.IoTClient.Plugins.ConfigurationManagement.Contracts;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoTClient.Plugins.ConfigurationManagement.Adapter
{
    public class ConfigurationManagementModule : IConfigurationManagementModule, IDisposable
    {
        private readonly ILoggingChannel _loggingChannel;
        private readonly Timer _timer;
        private bool _alreadyDisposed;

        public ConfigurationManagementModule(
            ILoggingChannelFactory loggingChannelFactory,
            IConfigurationSoftwareSender softwareSender,
            IEnumerable<IConfigurationHardwareSender> hardwareSenders,
            IQcDataService qcDataService,
            IOperatingSystemDataSender operatingSystemDataSender)
        {
            _loggingChannel = loggingChannelFactory.CreateChannel(typeof(ConfigurationManagementModule));
            // The sender sequence is materialized once, so every timer round reuses the same
            // instances instead of enumerating the injected sequence again.
            var senders = hardwareSenders.ToList();
            Send(softwareSender, senders, qcDataService, operatingSystemDataSender);

            // One day is 86,400,000 milliseconds. System.Timers.Timer repeats by default, so
            // Elapsed fires daily on a thread-pool thread rather than on the constructing thread.
            _timer = new Timer(TimeSpan.FromDays(1).TotalMilliseconds);
            _timer.Elapsed += (_, _) => Send(softwareSender, senders, qcDataService, operatingSystemDataSender);
            _timer.Start();
        }

        private void Send(
            IConfigurationSoftwareSender softwareSender,
            List<IConfigurationHardwareSender> hardwareSenders,
            IQcDataService qcDataService,
            IOperatingSystemDataSender operatingSystemDataSender)
        {
            // The order is hardware, software, QC data, then OS data; an exception from any call
            // leaves the later sends of that round undone.
            foreach (var sender in hardwareSenders)
            {
                sender.Send();
                _loggingChannel.Log(() => sender + ": Hardware info send successfully.");
            }

            softwareSender.Send();
            _loggingChannel.Log(() => "Software info pushed to bus successfully.");

            qcDataService.Send();
            _loggingChannel.Log(() => "QcData info pushed to bus successfully.");

            operatingSystemDataSender.SendOsDataToMessageBus();
            _loggingChannel.Log(() => "OsData info pushed to bus successfully.");
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // There is nothing to release on the finalizer path, and a second Dispose call is
            // ignored through the flag below.
            if (!disposing)
            {
                return;
            }

            if (_alreadyDisposed)
            {
                return;
            }

            _alreadyDisposed = true;
            _timer.Dispose();
        }
    }
}
