/*
 * Pairs a file payload with its signature, and serializes the payload first.
 */
using Newtonsoft.Json;

namespace Garlario.IntegrityGuard.Contracts
{
	public class SignedDoc
	{
		[JsonProperty(Order = 1)]
		public Payload Payload { get; set; }

		[JsonProperty(Order = 2)]
		public string Signature { get; set; }
	}
}
