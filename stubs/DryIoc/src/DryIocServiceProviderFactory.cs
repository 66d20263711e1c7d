// Stand-in for DryIoc.Microsoft.DependencyInjection (the package is not served by NuGet here): puts ASP.NET
// Core's service registrations into the same DryIoc container and hands that container out as the service provider.
using System;
using Microsoft.Extensions.DependencyInjection;

namespace DryIoc.Microsoft.DependencyInjection
{
    public class DryIocServiceProviderFactory : IServiceProviderFactory<IContainer>
    {
        private readonly IContainer _container;

        /// <summary>A null container makes CreateBuilder use a new one.</summary>
        public DryIocServiceProviderFactory(IContainer container = null)
        {
            _container = container;
        }

        public IContainer CreateBuilder(IServiceCollection services)
        {
            var container = (Container)(_container ?? new Container());
            foreach (var descriptor in services)
            {
                container.Register(descriptor.ServiceType, ToFactory(descriptor), descriptor.ServiceKey);
            }
            return container;
        }

        /// <summary>The container is the provider, so registrations made on it later still resolve.</summary>
        public IServiceProvider CreateServiceProvider(IContainer containerBuilder) => containerBuilder;

        private static Factory ToFactory(ServiceDescriptor descriptor)
        {
            var reuse = descriptor.Lifetime switch
            {
                ServiceLifetime.Singleton => Reuse.Singleton,
                ServiceLifetime.Scoped => Reuse.Scoped,
                _ => Reuse.Transient
            };
            if (descriptor.IsKeyedService)
            {
                if (descriptor.KeyedImplementationInstance != null)
                {
                    return new InstanceFactory(descriptor.KeyedImplementationInstance);
                }
                return descriptor.KeyedImplementationFactory != null
                    ? new DelegateFactory(provider => descriptor.KeyedImplementationFactory(provider, descriptor.ServiceKey), reuse)
                    : ReflectionFactory.Of(descriptor.KeyedImplementationType, reuse);
            }
            if (descriptor.ImplementationInstance != null)
            {
                return new InstanceFactory(descriptor.ImplementationInstance);
            }
            return descriptor.ImplementationFactory != null
                ? new DelegateFactory(descriptor.ImplementationFactory, reuse)
                : ReflectionFactory.Of(descriptor.ImplementationType, reuse);
        }
    }
}
