/*
 * Pairs a file name with its checksum, and serializes the name first.
 */
using Newtonsoft.Json;

namespace Garlario.IntegrityGuard.Contracts
{
	public class FileData
	{
		[JsonProperty(Order = 1)]
		public string Filename { get; set; }

		[JsonProperty(Order = 2)]
		public string Checksum { get; set; }
	}
}
