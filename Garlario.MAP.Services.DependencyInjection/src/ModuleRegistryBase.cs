/*
 * Loads dependency injection modules declared on assemblies and hands each one the type registry
 * supplied by a subclass. Directory registration loads each matching file and passes it to
 * assembly registration, which ends with a per-assembly hook; subclasses provide container
 * creation and instance registration.
 */
using System;
using System.IO;
using System.Reflection;
using Garlario.MAP.Common.Units.Guards;
using Garlario.MAP.Services.DependencyInjection;
using Garlario.MAP.Contracts.Services.DependencyInjection;

namespace Garlario.MAP.Services.DependencyInjection
{
    public abstract class ModuleRegistryBase : IModuleRegistry
    {
        [NotNull]
        protected internal abstract ITypeRegistry TypeRegistry { get; }

        public void RegisterAssembly(Assembly assembly)
        {
            PreCondition.AssertNotNull(assembly, nameof(assembly));

            // Activator needs a public parameterless constructor on each module type; a type that
            // is not an IModule is still created, then ignored.
            foreach (var attribute in assembly.GetCustomAttributes<DependencyInjectionModuleAttribute>())
            {
                if (!(attribute.ModuleType is null))
                {
                    (Activator.CreateInstance(attribute.ModuleType) as IModule)?.Register(TypeRegistry);
                }
            }

            // Runs once per assembly after all its modules, even when it declares none.
            FinishAssemblyRegistration(assembly);
        }

        protected internal virtual void FinishAssemblyRegistration([NotNull] Assembly assembly)
        {
        }

        public void RegisterDirectory(string path) => RegisterDirectory(path, "*.dll");

        public void RegisterDirectory(string path, string? filter)
        {
            PreCondition.AssertNotNull(path, nameof(path));
            PreCondition.AssertNotNull(filter, nameof(filter));

            foreach (var assemblyPath in Directory.EnumerateFiles(path, filter ?? "*.dll"))
            {
                try
                {
                    // Files that are not loadable assemblies throw BadImageFormatException and are
                    // skipped; any other exception ends the loop.
                    RegisterAssembly(Assembly.LoadFrom(assemblyPath));
                }
                catch (BadImageFormatException)
                {
                }
            }
        }

        public abstract IContainer CreateContainer();

        public void RegisterInstance<TInterface>(TInterface instance) =>
            RegisterInstance(instance!, typeof(TInterface));

        /// <summary>
        /// The cast selects the abstract IEnumerable overload; passing the array unchanged would
        /// bind back to this params method and recurse.
        /// </summary>
        public void RegisterInstance(object instance, params Type[] interfaceTypes) =>
            RegisterInstance(instance, (System.Collections.Generic.IEnumerable<Type>)interfaceTypes);

        public abstract void RegisterInstance(object instance, System.Collections.Generic.IEnumerable<Type> interfaceTypes);
    }
}
