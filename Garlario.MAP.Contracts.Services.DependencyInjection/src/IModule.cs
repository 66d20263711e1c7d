/*
 * Lets a unit add its type registrations to a given registry.
 */
using Garlario.MAP.Common.Units.Guards;

namespace Garlario.MAP.Contracts.Services.DependencyInjection
{
    public interface IModule
    {
        void Register([NotNull] ITypeRegistry registry);
    }
}
