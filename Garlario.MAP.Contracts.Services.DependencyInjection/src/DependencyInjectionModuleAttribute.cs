/*
 * Marks an assembly with module types; the attribute may repeat, once per module type.
 */
using System;

namespace Garlario.MAP.Contracts.Services.DependencyInjection
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class DependencyInjectionModuleAttribute : Attribute
    {
        /// <summary>
        /// Stored exactly as passed to the constructor; null is not rejected here.
        /// </summary>
        public Type ModuleType { get; }

        public DependencyInjectionModuleAttribute(Type moduleType)
        {
            ModuleType = moduleType;
        }
    }
}
