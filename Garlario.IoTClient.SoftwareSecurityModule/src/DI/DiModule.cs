/*
 * Registers the security module's three services as singletons with the MAP dependency-injection
 * container. The assembly attribute names DiModule so that container can find it and call
 * Register.
 */
[assembly: Garlario.MAP.Contracts.Services.DependencyInjection.DependencyInjectionModule(typeof(Garlario.IoTClient.SoftwareSecurityModule.DI.DiModule))]

namespace Garlario.IoTClient.SoftwareSecurityModule.DI
{
    using Contracts;
    using MAP.Contracts.Services.DependencyInjection;
    using Wrapper;
    using Xml;

    internal class DiModule : IModule
    {
        public void Register(ITypeRegistry registry)
        {
            registry.RegisterSingleton<IXmlDigitalSignatureTransform, XmlDigitalSignatureTransform>();
            registry.RegisterSingleton<ISoftwareSecurityNativeWrapper, SoftwareSecurityNativeWrapper>();
            // SoftwareSecurityModule's constructor takes the other two services.
            // XmlDigitalSignatureTransform also needs an ILoggingChannelFactory from the
            // container.
            registry.RegisterSingleton<ISoftwareSecurityModule, SoftwareSecurityModule>();
        }
    }
}
