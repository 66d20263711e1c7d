/*
 * The bootstrapper resolves this, passes the container through SetDiContainer, then runs
 * MainAsync.
 */
using System.Threading.Tasks;
using DryIoc;
using Garlario.MAP.Contracts.Services.DependencyInjection;

namespace Garlario.IoTClient.Core.IoTClient
{
    internal interface IApplication
    {
        void SetDiContainer(IContainer value);
        Task MainAsync(string[] args, IModuleRegistry moduleRegistry);
    }
}
