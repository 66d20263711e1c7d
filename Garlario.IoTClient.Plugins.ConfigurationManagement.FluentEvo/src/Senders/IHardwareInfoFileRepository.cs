/*
 * Exposes the stored SystemInfo, which holds where hardware info files are looked for.
 */
namespace Garlario.IoTClient.Plugins.ConfigurationManagement.FluentEvo.Senders
{
    using System.Linq.Expressions;

    using Garlario.IoTClient.Plugins.ConfigurationManagement.Contracts;
    using Garlario.MAP.Contracts.Services.DataStore;

    internal interface IHardwareInfoFileRepository
    {
        SystemInfo GetSystemInfo();
    }
}
