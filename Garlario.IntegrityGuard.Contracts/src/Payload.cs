/*
 * Mutable record of a product's file set at a creation time: product name, Guid id and one entry
 * per file.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Garlario.IntegrityGuard.Contracts
{
	public class Payload
	{
		[JsonProperty(Order = 1)]
		public DateTimeOffset CreatedAt { get; set; }

		[JsonProperty(Order = 2)]
		public string ProductName { get; set; }

		[JsonProperty(Order = 3)]
		public Guid ProductId { get; set; }

		[JsonProperty(Order = 4)]
		public IReadOnlyList<FileData> Files { get; set; }
	}
}
