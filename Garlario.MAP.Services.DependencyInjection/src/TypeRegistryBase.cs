/*
 * Implements the registration entry points shared by type registries: each public method checks
 * its arguments, then calls one of three abstract core methods that subclasses implement. Generic
 * overloads turn type parameters into Type objects and, when given a lambda such as () => new
 * Foo(1), pass on the ConstructorInfo of that call instead of null.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using Garlario.MAP.Common.Units.Guards;
using Garlario.MAP.Contracts.Services.DependencyInjection;

namespace Garlario.MAP.Services.DependencyInjection
{
    public abstract class TypeRegistryBase : ITypeRegistry
    {
        protected abstract void RegisterCore(Type interfaceType, Type concreteType, ConstructorInfo? constructor = null);
        protected abstract void RegisterSingletonCore(Type interfaceType, Type concreteType, ConstructorInfo? constructor = null);
        protected abstract void RegisterSingletonCore(Type concreteType, ConstructorInfo? constructor, IEnumerable<Type> interfaceTypes);

        public void Register(Type interfaceType, Type concreteType, ConstructorInfo? constructor = null)
        {
            PreCondition.AssertNotNull(interfaceType, nameof(interfaceType));
            PreCondition.AssertNotNull(concreteType, nameof(concreteType));

            RegisterCore(interfaceType, concreteType, constructor);
        }

        public void RegisterSingleton(Type interfaceType, Type concreteType, ConstructorInfo? constructor = null)
        {
            PreCondition.AssertNotNull(interfaceType, nameof(interfaceType));
            PreCondition.AssertNotNull(concreteType, nameof(concreteType));

            RegisterSingletonCore(interfaceType, concreteType, constructor);
        }

        public void RegisterSingleton(Type concreteType, ConstructorInfo? constructor, IEnumerable<Type> interfaceTypes)
        {
            // The interface list is validated before the concrete type, and an empty params list
            // from the generic overload reaches this check.
            PreCondition.AssertNotNullOrEmpty(interfaceTypes, nameof(interfaceTypes));
            PreCondition.AssertItemNotNull(interfaceTypes, nameof(interfaceTypes));
            PreCondition.AssertNotNull(concreteType, nameof(concreteType));

            RegisterSingletonCore(concreteType, constructor, interfaceTypes);
        }

        public void RegisterSingleton<TConcrete>(Expression<Func<TConcrete>>? constructor, IEnumerable<Type> interfaceTypes)
        {
            RegisterSingleton(typeof(TConcrete), GetConstructor(constructor), interfaceTypes);
        }

        public void RegisterSingleton<TConcrete>(Expression<Func<TConcrete>>? constructor, params Type[] interfaceTypes) =>
            RegisterSingleton(typeof(TConcrete), GetConstructor(constructor), interfaceTypes);

        /// <summary>
        /// The where constraint makes the generic overloads check assignability at compile time;
        /// the Type-based overloads above do no such check.
        /// </summary>
        public void Register<TInterface, TConcrete>(Expression<Func<TConcrete>>? constructor = null) where TConcrete : TInterface =>
            Register(typeof(TInterface), typeof(TConcrete), GetConstructor(constructor));

        public void RegisterSingleton<TInterface, TConcrete>(Expression<Func<TConcrete>>? constructor = null) where TConcrete : TInterface =>
            RegisterSingleton(typeof(TInterface), typeof(TConcrete), GetConstructor(constructor));

        /// <summary>
        /// For () =&gt; new Foo("a", 2) the result is the Foo constructor taking a string and an
        /// int; the expression is only inspected, never compiled or run.
        /// </summary>
        private ConstructorInfo? GetConstructor<TConcrete>(Expression<Func<TConcrete>>? constructor)
        {
            if (constructor is null)
            {
                return null;
            }

            // A body that is not a new expression, such as () => Foo.Create(), is rejected.
            if (constructor.Body is not NewExpression newExpression)
            {
                throw new ArgumentException("The root term of the given constructor is not a constructor call.", nameof(constructor));
            }

            return newExpression.Constructor;
        }
    }
}
