/*
 * Immutable container that holds the list of products as one JSON object.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Garlario.IntegrityGuard.Contracts.Grpc.Client
{
	public class ProductPayload
	{
		[JsonConstructor]
		public ProductPayload(IReadOnlyList<Product> products)
		{
			Products = products;
		}

		[JsonProperty(Order = 1)]
		public IReadOnlyList<Product> Products { get; }
	}
}
