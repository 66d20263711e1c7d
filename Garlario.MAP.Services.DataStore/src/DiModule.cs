/*
 * Registers one DataStore singleton, built from the container's IDataStoreConfiguration, under
 * both IReadOnlyDataStore and IDataStore so both share a root path. MetadataStreamService is
 * registered as its own singleton.
 */
using Garlario.MAP.Contracts.Services.DataStore;
using Garlario.MAP.Contracts.Services.DependencyInjection;

[assembly: DependencyInjectionModule(typeof(Garlario.MAP.Services.DataStore.DiModule))]

namespace Garlario.MAP.Services.DataStore
{
    internal class DiModule : IModule
    {
        public void Register(ITypeRegistry registry)
        {
            registry
                .RegisterSingleton<DataStore>(
                    () => new DataStore(
                        Argument.Of<IDataStoreConfiguration>()
                    ),
                    typeof(IReadOnlyDataStore),
                    typeof(IDataStore));

            registry
                .RegisterSingleton<IMetadataStreamService, MetadataStreamService>();
        }
    }
}
