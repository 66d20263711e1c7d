/*
 * Wires the cryptography services into dependency injection as singletons: an RSA provider, and a
 * signing service that uses it together with the crypto configuration.
 */
using System.Linq.Expressions;
using Garlario.MAP.Contracts.Services.Cryptography;
using Garlario.MAP.Contracts.Services.DependencyInjection;

[assembly: DependencyInjectionModule(typeof(Garlario.MAP.Services.Cryptography.DiModule))]

namespace Garlario.MAP.Services.Cryptography
{
    internal class DiModule : IModule
    {
        public void Register(ITypeRegistry registry)
        {
            // One RSA provider instance answers both IKeyGenerator and ICryptoProvider requests.
            registry.RegisterSingleton<RSACryptoProvider>(() => new RSACryptoProvider(),
                typeof(IKeyGenerator),
                typeof(ICryptoProvider));

            registry.RegisterSingleton<ISigningService, SigningService>(() =>
                new SigningService(Argument.Of<ICryptoConfiguration>(), Argument.Of<ICryptoProvider>()));
        }
    }
}
