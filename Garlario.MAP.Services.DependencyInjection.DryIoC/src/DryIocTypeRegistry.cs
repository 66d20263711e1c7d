using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using DryIoc;
using Garlario.MAP.Common.Units.Guards;

namespace Garlario.MAP.Services.DependencyInjection.DryIoC
{
    public interface IDryIocTypeRegistry : Garlario.MAP.Contracts.Services.DependencyInjection.ITypeRegistry
    {
        void Unregister<TInterface>([NotNull] Predicate<Type> implementationFilter);
        void RegisterDecorator<TInterface, TConcrete>([CanBeNull] Expression<Func<TConcrete>> constructor = null)
            where TConcrete : TInterface;
    }

    /// <summary>
    /// Holds the DryIoc container and turns the base class's transient and singleton registration
    /// calls into DryIoc factories. An interface may carry transient or singleton registrations but
    /// not both: each single-interface path first queries the container for registrations of the
    /// other lifetime and throws if any are found. Transients also may not implement IDisposable.
    /// Decorators and removal by implementation type go straight to DryIoc.
    /// </summary>
    internal class DryIocTypeRegistry : TypeRegistryBase, IDryIocTypeRegistry
    {
        public DryIocTypeRegistry(IContainer container)
        {
            Container = container;
        }

        internal IContainer Container { get; }

        public void Unregister<TInterface>([NotNull] Predicate<Type> implementationFilter)
        {
            // A null service key with FactoryType.Service and a condition on ImplementationType
            // removes only the registrations whose implementation type the caller's filter
            // accepts.
            Container.Unregister<TInterface>(null, FactoryType.Service, factory => implementationFilter(factory.ImplementationType));
        }

        public void RegisterDecorator<TInterface, TConcrete>([CanBeNull] Expression<Func<TConcrete>> constructor = null)
            where TConcrete : TInterface
        {
            ConstructorInfo constructorInfo = null;
            // Only a `new` expression yields a constructor; e.g. () => new Foo(default(IBar))
            // selects that Foo constructor, while any other lambda body leaves it null, so
            // DryIoc's default constructor choice applies.
            var body = constructor?.Body as NewExpression;
            if (body != null)
            {
                constructorInfo = body.Constructor;
            }

            Made made = CreateMadeForConstructor(constructorInfo);

            // The decorator is a singleton that wraps whatever TInterface registration it
            // decorates.
            Container.Register<TInterface, TConcrete>(
                Reuse.Singleton,
                made,
                Setup.Decorator);
        }

        protected override void RegisterCore(Type interfaceType, Type concreteType, ConstructorInfo constructor = null)
        {
            // If any singleton registration already exists for the interface, adding a transient
            // one throws.
            if (Container.IsRegistered(interfaceType, condition: factory => factory.Reuse == Reuse.Singleton))
            {
                throw new InvalidOperationException($"{interfaceType} is already registered as singleton.");
            }

            Made made = CreateMadeForConstructor(constructor);

            // This check runs after the singleton check, so an IDisposable type hitting both
            // errors reports the singleton conflict.
            if (typeof(IDisposable).IsAssignableFrom(concreteType))
            {
                throw new InvalidOperationException("Disposable transient concrete types are a resource leak. Please consider registering the type as singleton or avoid implementing IDisposable.");
            }

            Container.Register(interfaceType, ReflectionFactory.Of(concreteType, Reuse.Transient, made));
        }

        protected override void RegisterSingletonCore(Type interfaceType, Type concreteType, ConstructorInfo constructor = null)
        {
            // The reverse of the transient rule: any existing transient registration for the
            // interface blocks a singleton one.
            if (Container.IsRegistered(interfaceType, condition: factory => factory.Reuse != Reuse.Singleton))
            {
                throw new InvalidOperationException($"{interfaceType} is already registered as non-singleton.");
            }

            Made made = CreateMadeForConstructor(constructor);

            Container.Register(interfaceType, ReflectionFactory.Of(concreteType, Reuse.Singleton, made));
        }

        protected override void RegisterSingletonCore(Type concreteType, ConstructorInfo constructor, IEnumerable<Type> interfaceTypes)
        {
            Made made = CreateMadeForConstructor(constructor);

            // Building the factory once and sharing it across interfaces makes every interface
            // resolve the same singleton instance; this overload does not check for existing
            // transient registrations.
            var multiInterfaceFactory = ReflectionFactory.Of(concreteType, Reuse.Singleton, made);
            foreach (Type theInterface in interfaceTypes)
            {
                Container.Register(theInterface, multiInterfaceFactory);
            }
        }

        private static Made CreateMadeForConstructor(ConstructorInfo constructor)
        {
            // Returning null lets DryIoc pick the constructor itself.
            if (constructor == null)
            {
                return null;
            }
            return Made.Of(constructor);
        }
    }
}
