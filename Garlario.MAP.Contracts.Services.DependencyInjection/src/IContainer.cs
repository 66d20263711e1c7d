/*
 * Defines service lookup by type, as one result, all matches or a registration check, on a
 * container that must be disposed.
 */
using System;
using System.Collections.Generic;
using Garlario.MAP.Common.Units.Guards;

namespace Garlario.MAP.Contracts.Services.DependencyInjection
{
    public interface IContainer : IDisposable
    {
        [NotNull]
        TInterface Resolve<TInterface>();

        /// <summary>
        /// Unlike the generic overload, this lookup is annotated as possibly returning null.
        /// </summary>
        [CanBeNull]
        object Resolve([NotNull] Type interfaceType);

        [NotNull]
        IEnumerable<object> ResolveAll([NotNull] Type interfaceType);

        [NotNull]
        IEnumerable<TInterface> ResolveAll<TInterface>();

        bool IsRegistered([NotNull] Type interfaceType);
    }
}
