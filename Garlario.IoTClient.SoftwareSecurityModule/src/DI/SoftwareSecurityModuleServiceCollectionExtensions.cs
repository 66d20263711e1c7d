/*
 * Registers the same three singletons as DiModule, for hosts that use
 * Microsoft.Extensions.DependencyInjection. The collection is returned so calls can be chained,
 * and an ILoggingChannelFactory must be registered separately.
 */
namespace Garlario.IoTClient.SoftwareSecurityModule.DI
{
    using Contracts;
    using Microsoft.Extensions.DependencyInjection;
    using Wrapper;
    using Xml;

    public static class SoftwareSecurityModuleServiceCollectionExtensions
    {
        public static IServiceCollection AddSoftwareSecurityModuleServices(this IServiceCollection services)
        {
            services.AddSingleton<IXmlDigitalSignatureTransform, XmlDigitalSignatureTransform>();
            services.AddSingleton<ISoftwareSecurityNativeWrapper, SoftwareSecurityNativeWrapper>();
            services.AddSingleton<ISoftwareSecurityModule, SoftwareSecurityModule>();
            return services;
        }
    }
}
