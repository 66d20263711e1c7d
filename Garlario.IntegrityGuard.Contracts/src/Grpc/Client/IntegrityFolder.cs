/*
 * Immutable JSON record that names one folder; Json.NET fills Name through the constructor.
 */
using Newtonsoft.Json;

namespace Garlario.IntegrityGuard.Contracts.Grpc.Client
{
	public class IntegrityFolder
	{
		[JsonConstructor]
		public IntegrityFolder(string name)
		{
			Name = name;
		}

		[JsonProperty(Order = 1)]
		public string Name { get; }
	}
}
