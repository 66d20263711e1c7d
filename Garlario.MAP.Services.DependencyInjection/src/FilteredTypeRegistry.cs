/*
 * Decorates a type registry with a predicate: each registration reaches the inner registry only
 * when the predicate accepts its interface and concrete type, and rejected pairs are dropped
 * without error. The base class checks arguments before any core method runs, and the inner
 * registry's public methods called here check them again.
 */
using System;
using System.Linq;
using System.Reflection;
using Garlario.MAP.Common.Units.Guards;
using Garlario.MAP.Contracts.Services.DependencyInjection;

namespace Garlario.MAP.Services.DependencyInjection
{
    internal class FilteredTypeRegistry : TypeRegistryBase
    {
        private readonly ITypeRegistry _innerRegistry;

        private readonly Func<Type, Type, bool> _filter;

        public FilteredTypeRegistry(ITypeRegistry innerRegistry, Func<Type, Type, bool> filter)
        {
            PreCondition.AssertNotNull(innerRegistry, nameof(innerRegistry));
            PreCondition.AssertNotNull(filter, nameof(filter));

            _innerRegistry = innerRegistry;
            _filter = filter;
        }

        protected override void RegisterCore(Type interfaceType, Type concreteType, ConstructorInfo constructor = null)
        {
            if (_filter(interfaceType, concreteType))
            {
                _innerRegistry.Register(interfaceType, concreteType, constructor);
            }
        }

        protected override void RegisterSingletonCore(Type interfaceType, Type concreteType, ConstructorInfo constructor = null)
        {
            if (_filter(interfaceType, concreteType))
            {
                _innerRegistry.RegisterSingleton(interfaceType, concreteType, constructor);
            }
        }

        protected override void RegisterSingletonCore(Type concreteType, ConstructorInfo constructor, System.Collections.Generic.IEnumerable<Type> interfaceTypes)
        {
            if (interfaceTypes is null)
            {
                return;
            }

            // Where is lazy, so the filter runs each time the inner registry enumerates this
            // sequence, possibly more than once; if it rejects every interface, an empty sequence
            // is still passed on.
            var filteredInterfaceTypes = interfaceTypes.Where(interfaceType => _filter(interfaceType, concreteType));

            _innerRegistry.RegisterSingleton(concreteType, constructor, filteredInterfaceTypes);
        }
    }
}
