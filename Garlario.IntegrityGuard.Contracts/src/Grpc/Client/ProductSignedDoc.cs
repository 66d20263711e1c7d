/*
 * Pairs a product payload with a signature string; when serialized, the payload is written before
 * the signature.
 */
using Newtonsoft.Json;

namespace Garlario.IntegrityGuard.Contracts.Grpc.Client
{
	public class ProductSignedDoc
	{
		[JsonConstructor]
		public ProductSignedDoc(ProductPayload payload, string signature)
		{
			Payload = payload;
			Signature = signature;
		}

		[JsonProperty(Order = 1)]
		public ProductPayload Payload { get; }

		[JsonProperty(Order = 2)]
		public string Signature { get; }
	}
}
