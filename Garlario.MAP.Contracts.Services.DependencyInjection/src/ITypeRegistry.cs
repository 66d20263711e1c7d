using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using Garlario.MAP.Common.Units.Guards;

namespace Garlario.MAP.Contracts.Services.DependencyInjection
{
    public interface ITypeRegistry
    {
        /// <summary>
        /// Registers types in container; more than one concrete type to one interface:
        /// 
        /// DryIoc:
        ///     equivalent to _container.Register(interfaceType, concreteType, concreteTypeConstructor: constructor);
        /// </summary>
        /// <param name="interfaceType">type of an interface</param>
        /// <param name="concreteType">type of a class</param> 
        void Register([NotNull] Type interfaceType, [NotNull] Type concreteType, [CanBeNull] ConstructorInfo constructor = null);

        /// <summary>
        /// Registers types in container; only one instance per interface:
        /// 
        /// DryIoc:
        ///     all other interfaces registered to this type are replaced
        /// </summary>
        /// <param name="interfaceType">type of an interface</param>
        /// <param name="concreteType">type of a class</param>
        void RegisterSingleton([NotNull] Type interfaceType, [NotNull] Type concreteType, [CanBeNull] ConstructorInfo constructor = null);

        /// <summary>
        /// Registers types in container; only one instance per singleton:
        /// 
        /// DryIoc:
        ///     parameters interfaceTypes are the published interface types
        /// </summary>
        /// <param name="concreteType">type of a class</param>
        /// <param name="interfaceTypes">the interfaces this class implements</param>
        void RegisterSingleton([NotNull] Type concreteType, [CanBeNull] ConstructorInfo constructor, [NotNull] IEnumerable<Type> interfaceTypes);

        /// <summary>
        /// The expression describes the constructor call and may use Argument.Of for values the
        /// container supplies; null leaves constructor choice to the container.
        /// </summary>
        void RegisterSingleton<TConcrete>([CanBeNull] Expression<Func<TConcrete>> constructor, [NotNull] IEnumerable<Type> interfaceTypes);

        /// <summary>
        /// Params form of the enumerable overload above, with the same rules.
        /// </summary>
        void RegisterSingleton<TConcrete>([CanBeNull] Expression<Func<TConcrete>> constructor, [NotNull] params Type[] interfaceTypes);

        /// <summary>
        /// Registers types in container; more than one concrete type to one interface:
        /// 
        /// DryIoc:
        ///     equivalent to _container.Register(interfaceType, concreteType, concreteTypeConstructor: constructor);
        /// </summary>
        /// <typeparam name="TInterface">type of an interface</typeparam>
        /// <typeparam name="TConcrete">type of a class</typeparam> 
        void Register<TInterface, TConcrete>([CanBeNull] Expression<Func<TConcrete>> constructor = null) where TConcrete : TInterface;

        /// <summary>
        /// Registers types in container; only one instance per interface:
        /// 
        /// DryIoc:
        ///     all other interfaces registered to this type are replaced
        /// </summary>
        /// <typeparam name="TInterface">type of an interface</typeparam>
        /// <typeparam name="TConcrete">type of a class</typeparam>
        void RegisterSingleton<TInterface, TConcrete>([CanBeNull] Expression<Func<TConcrete>> constructor = null) where TConcrete : TInterface;
    }
}
