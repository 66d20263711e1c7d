using System;
using System.Collections.Generic;
using System.Reflection;
using Garlario.MAP.Common.Units.Guards;

namespace Garlario.MAP.Contracts.Services.DependencyInjection
{
    public interface IModuleRegistry
    {
        void RegisterAssembly([NotNull] Assembly assembly);

        /// <summary>
        /// Directory where to search for assemblies containing Modules (Registries).
        /// 
        /// IMPORTANT:
        /// If used you MUST provide filter parameter additionally. The reason being
        /// that it should only be used to get Plugin Dlls in which you know that it
        /// does not reference other Dlls because the default behaviour is that all
        /// Dlls in directory are loaded which will then automatically load all referenced
        /// Dlls which will tremendously affect execution time on startup.
        /// </summary>
        /// <param name="path">directory</param>
        void RegisterDirectory([NotNull] string path);

        /// <summary>
        /// The filter narrows which files in the directory are loaded, avoiding loading every
        /// assembly and its references.
        /// </summary>
        void RegisterDirectory([NotNull] string path, [NotNull] string filter);

        /// <summary>
        /// Registrations made after the container is created are not assumed to reach it.
        /// </summary>
        [NotNull]
        IContainer CreateContainer();

        /// <summary>
        /// Registers instance to container; only one instance per container type:
        /// 
        /// DryIoc:
        ///     generic type parameters TInterface are the published interface types
        /// </summary>
        /// <param name="instance">instance of an object</param>
        void RegisterInstance<TInterface>([NotNull] TInterface instance);

        /// <summary>
        /// Registers instance to container; only one instance per container type:
        /// 
        /// DryIoc:
        ///     parameters interfaceTypes are the published interface types
        /// 
        /// </summary>
        /// <param name="instance">instance of an object</param>
        void RegisterInstance([NotNull] object instance, [NotNull] IEnumerable<Type> interfaceTypes);

        /// <summary>
        /// Params form of the enumerable overload; the same one-instance-per-type rule applies.
        /// </summary>
        void RegisterInstance([NotNull] object instance, [NotNull] params Type[] interfaceTypes);
    }
}
