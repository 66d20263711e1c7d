/*
 * Maps ITimeService to TimeService in the type registry, and the assembly attribute names DiModule
 * as this assembly's module.
 */
using Garlario.MAP.Contracts.Services.DependencyInjection;
using Garlario.MAP.Contracts.Services.TimeService;

[assembly: DependencyInjectionModule(typeof(Garlario.MAP.Services.TimeService.DiModule))]

namespace Garlario.MAP.Services.TimeService
{
	public class DiModule : IModule
	{
		public void Register(ITypeRegistry registry)
		{
			registry.RegisterSingleton<ITimeService, TimeService>();
		}
	}
}
