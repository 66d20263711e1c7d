/*
 * Wraps another module registry so that registrations made by modules pass through a filter on
 * interface and concrete type pairs, while container creation, the per-assembly hook and instance
 * registration go straight to the wrapped registry unfiltered.
 */
using System;
using System.Reflection;
using Garlario.MAP.Contracts.Services.DependencyInjection;
using Garlario.MAP.Common.Units.Guards;

namespace Garlario.MAP.Services.DependencyInjection
{
    public class FilteredRegistry : ModuleRegistryBase
    {
        private readonly ModuleRegistryBase _innerRegistry;

        public FilteredRegistry([NotNull] ModuleRegistryBase innerRegistry,
            [NotNull] Func<Type, Type, bool> filter)
        {
            PreCondition.AssertNotNull(innerRegistry, nameof(innerRegistry));
            PreCondition.AssertNotNull(filter, nameof(filter));

            _innerRegistry = innerRegistry;
            // Modules loaded through this wrapper receive this filtered view of the inner type
            // registry, so accepted pairs land in the inner registry itself.
            TypeRegistry = new FilteredTypeRegistry(innerRegistry.TypeRegistry, filter);
        }

        protected internal override ITypeRegistry TypeRegistry { get; }

        protected internal override void FinishAssemblyRegistration(Assembly assembly) =>
            _innerRegistry.FinishAssemblyRegistration(assembly);

        public override IContainer CreateContainer() =>
            _innerRegistry.CreateContainer();

        public override void RegisterInstance(object instance, System.Collections.Generic.IEnumerable<Type> interfaceTypes) =>
            _innerRegistry.RegisterInstance(instance, interfaceTypes);
    }
}
