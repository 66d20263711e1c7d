/*
 * Builds on ModuleRegistryBase by supplying a DryIoc-backed type registry, and adds registration
 * of existing instances and decorators. All registrations and every container handed out by
 * CreateContainer use one DryIoc container, so registering and resolving work on the same state.
 */
using System;
using System.Collections.Generic;
using DryIoc;
using Garlario.MAP.Common.Units.Guards;
using Garlario.MAP.Contracts.Services.DependencyInjection;

namespace Garlario.MAP.Services.DependencyInjection.DryIoC
{
    public class DryIocRegistry : ModuleRegistryBase
    {
        private readonly DryIocTypeRegistry _typeRegistry;

        /// <summary>
        /// Passing null makes the other constructor create a fresh DryIoc container.
        /// </summary>
        public DryIocRegistry() : this(null)
        {
        }

        public DryIocRegistry(DryIoc.IContainer innerContainer)
        {
            _typeRegistry = new DryIocTypeRegistry(innerContainer ?? new DryIoc.Container());
        }

        protected override ITypeRegistry TypeRegistry => _typeRegistry;

        public override Garlario.MAP.Contracts.Services.DependencyInjection.IContainer CreateContainer()
        {
            // Each call wraps the same DryIoc container instead of a copy, so two returned
            // containers share registrations and singletons.
            return new DryIocContainer(_typeRegistry.Container);
        }

        /// <summary>
        /// Registers the instance.
        /// </summary>
        /// <param name="instance">Object instance.</param>
        /// <param name="interfaceTypes">Array of interface types the object already implements.</param>
        public override void RegisterInstance(object instance, IEnumerable<Type> interfaceTypes)
        {
            PreCondition.AssertNotNull(instance, nameof(instance));
            PreCondition.AssertNotNullOrEmpty(interfaceTypes, nameof(interfaceTypes));

            // The one instance is registered under each listed type, so resolving any of them
            // yields the same object.
            foreach (Type interfaceType in interfaceTypes)
            {
                // Replace overwrites any earlier registration for this interface instead of adding
                // a second one.
                _typeRegistry.Container.RegisterInstance(interfaceType, instance, ifAlreadyRegistered: IfAlreadyRegistered.Replace);
            }
        }

        public void RegisterDecorator<TInterface, TConcrete>() where TConcrete : TInterface
        {
            _typeRegistry.RegisterDecorator<TInterface, TConcrete>();
        }
    }
}
