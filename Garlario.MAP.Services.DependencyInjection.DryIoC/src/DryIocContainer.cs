/*
 * Adapts a DryIoc container to the application's own IContainer contract, so callers resolve
 * services without referencing DryIoc directly. Each call forwards straight to the wrapped
 * container. The Type-based overloads first pass interfaceType through PreCondition.AssertNotNull.
 */
using System;
using System.Collections.Generic;
using DryIoc;
using Garlario.MAP.Contracts.Services.DependencyInjection;
using Garlario.MAP.Common.Units.Guards;

namespace Garlario.MAP.Services.DependencyInjection.DryIoC
{
    internal class DryIocContainer : Garlario.MAP.Contracts.Services.DependencyInjection.IContainer, IDisposable
    {
        /// <summary>
        /// The same DryIoc instance the registry registers into, so registrations and resolutions
        /// share one container.
        /// </summary>
        private readonly DryIoc.IContainer _container;

        public DryIocContainer(DryIoc.IContainer container)
        {
            _container = container;
        }

        #region IDisposable Impl

        /// <summary>
        /// Disposing here disposes the shared DryIoc container itself, which is also the one held
        /// by the registry that created this wrapper.
        /// </summary>
        public void Dispose()
        {
            _container.Dispose();
        }

        #endregion

        #region IContainer Impl

        public TInterface Resolve<TInterface>()
        {
            return _container.Resolve<TInterface>();
        }

        public object Resolve(Type interfaceType)
        {
            PreCondition.AssertNotNull(interfaceType, nameof(interfaceType));

            return _container.Resolve(interfaceType);
        }

        public IEnumerable<object> ResolveAll(Type interfaceType)
        {
            PreCondition.AssertNotNull(interfaceType, nameof(interfaceType));

            // ResolveMany returns every registration for the type, unlike Resolve, which picks
            // one.
            return _container.ResolveMany(interfaceType);
        }

        public IEnumerable<TInterface> ResolveAll<TInterface>()
        {
            return _container.ResolveMany<TInterface>();
        }

        public bool IsRegistered(Type interfaceType)
        {
            PreCondition.AssertNotNull(interfaceType, nameof(interfaceType));

            return _container.IsRegistered(interfaceType);
        }

        #endregion
    }
}
