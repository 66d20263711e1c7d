using System;

namespace Garlario.MAP.Contracts.Services.DependencyInjection
{
    /// <summary>
    /// Marks a class as the implementation exported under the given contract type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class PartExportAttribute : Attribute
    {
        public PartExportAttribute(Type contractType)
        {
            ContractType = contractType;
        }

        public Type ContractType { get; }
    }
}
