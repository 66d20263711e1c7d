/*
 * Registers the application's own services in the dependency injection container with their
 * lifetimes. Most of them, including the IoT hub module, connection status, reporting and the file
 * uploader, are singletons shared for the whole process. Repositories, the configuration and
 * registration services, the message handler and the plugin provider are transient and built fresh
 * for each resolution. Three hosted services are added, and the host starts them in registration
 * order once the container is built. The Configurations section of the app settings is also bound
 * to AppSettingsConfigurations, so consumers can read it through the options pattern.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Garlario.IoTClient.Common.Services.Cryptography;
using Garlario.IoTClient.Common.Services.WindowsKernel;
using Garlario.IoTClient.Common.Util;
using Garlario.IoTClient.Core.BlobStorageFileUploader;
using Garlario.IoTClient.Core.Configuration;
using Garlario.IoTClient.Core.Configuration.MessageHandlers;
using Garlario.IoTClient.Core.Configuration.Services;
using Garlario.IoTClient.Core.Contracts;
using Garlario.IoTClient.Core.Contracts.FileUploader;
using Garlario.IoTClient.Core.Dal.Repositories;
using Garlario.IoTClient.Core.Domain;
using Garlario.IoTClient.Core.IoTClient.HostedServices;
using Garlario.IoTClient.Core.IoTClient.Middleware;
using Garlario.IoTClient.Core.IoTClient.Services;
using Garlario.IoTClient.Core.IoTHubClient;
using Garlario.IoTClient.Core.Reporting;
using Garlario.IoTClient.InternalReportingModule.Dal;
using Garlario.IoTClient.InternalReportingModule.Interfaces;
using Garlario.IoTClient.ReportingModule.Contracts;
using Garlario.IoTClient.ReportingModuleBase.Dal;
using Garlario.IoTClient.ReportingModuleBase.Services;
using Garlario.IoTClient.InternalReportingModule.Services;

namespace Garlario.IoTClient.Core.IoTClient.Extensions;

public static class ServiceRegistry
{
    public static void AddServices(this WebApplicationBuilder builder)
    {
        builder.Services.AddSingleton<IDeviceClientWrapper, DeviceClientWrapper>(); // Work with device directly, used by IoTHubModule class for using device client wrapper.
        // The singleton lifetime matters for the ICloudModule registration below. That
        // registration resolves IIoTHubModule, so both interfaces reach one IoTHubModule;
        // registering ICloudModule against the class directly would build a second, separate
        // instance.
        builder.Services.AddSingleton<IIoTHubModule, IoTHubModule>(); // Work with app setting, translate IIoTHubModule to IoTHubModule.
        // ICloudModule is served by the same IoTHubModule instance as IIoTHubModule.
        builder.Services.AddSingleton<ICloudModule>(serviceProvider => serviceProvider.GetRequiredService<IIoTHubModule>()); // Needed for ICloudModule.
        builder.Services.AddSingleton<IFileUploader, BlobStorageFileUploader.BlobStorageFileUploader >(); // Needed for Uploading to Blob.
        // Registered before the reporting hosted services, so the host starts it first. Its
        // StartAsync returns without waiting for the cloud connection to finish.
        builder.Services.AddHostedService<CloudModuleHostedService>(); // Uses the services to main instance (in ICloudModule and everything else).
        builder.Services.AddTransient<IConfigurationRepository, ConfigurationRepository>();
        builder.Services.AddTransient<IConfigurationService, ConfigurationService>();
        // Registered as a single IMessageHandler. If more handlers are added under the same
        // interface, a request for IEnumerable<IMessageHandler> returns all of them, while a
        // single-instance request gets the last one registered.
        builder.Services.AddTransient<IMessageHandler, AliasMessageHandler>(); // Needed by ConfigurationServices.
        builder.Services.AddSingleton<IConnectionStatusService, ConnectionStatusService>();
        // Replaces the framework's default authorization result handler. Every authorization
        // outcome, including challenge and forbid, is therefore handled by
        // GrpcClientAuthorizationMiddleware.
        builder.Services.AddSingleton<IAuthorizationMiddlewareResultHandler, GrpcClientAuthorizationMiddleware>();
        builder.Services.AddSingleton<ICoreReportingService, CoreReportingService>();
        builder.Services.AddSingleton<IProcessNativeService, ProcessNativeService>();
        builder.Services.AddSingleton<IWindowsKernelService, WindowsKernelService>();
        
        //Adding services for the ClientRegistrationService
        builder.Services.AddSingleton<ISystemWebProxyProvider, SystemWebProxyProvider>(); // System Proxy check.
        builder.Services.AddSingleton<IWebRequestWrapper, WebRequestWrapper>(); // System Proxy check.
        // Transient, so each resolution builds a new instance.
        builder.Services.AddTransient<IRegistrationService, RegistrationService>();
        builder.Services.AddTransient<IRegistrationHttpClient, RegistrationHttpClient>();
        
        //Adding services for Reporting
        builder.Services.AddHostedService<QueryBackgroundHostedService>();
        builder.Services.AddHostedService<PropertyUpdateHostedService>();
        // These singletons are built once. Any transient service injected into them lives as long
        // as the singleton does.
        builder.Services.AddSingleton<IQueryBackgroundService, QueryBackgroundServiceForIoTClient>();
        builder.Services.AddSingleton<IReporting, ReportingModuleService>();
        builder.Services.AddTransient<IReportingRepository, ReportingRepository>();
        builder.Services.AddTransient<PluginProvider>();
        builder.Services.AddTransient<IRsaKeyConverterService, RsaKeyConverterService>();
        
        // Adding configurations
        builder.Services.Configure<AppSettingsConfigurations>(builder.Configuration.GetSection("Configurations"));
    }
}
