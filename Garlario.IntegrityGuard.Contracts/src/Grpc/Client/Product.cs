/*
 * Immutable JSON description of one product: its id, version sheet file, public key, the folders
 * to include and the folder names to exclude.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Garlario.IntegrityGuard.Contracts.Grpc.Client
{
	public class Product
	{
		/// <summary>
		/// Json.NET binds constructor parameters to JSON properties by name, so the parameter order
		/// need not match the Order values below.
		/// </summary>
		[JsonConstructor]
		public Product(string productId, string versionSheetFile, string publicKey, IReadOnlyList<IntegrityFolder> integrityFolders, IReadOnlyList<IntegrityFolder> excludeIntegrityFolderNames)
		{
			ProductId = productId;
			PublicKey = publicKey;
			VersionSheetFile = versionSheetFile;
			IntegrityFolders = integrityFolders;
			ExcludeIntegrityFolderNames = excludeIntegrityFolderNames;
		}

		[JsonProperty(Order = 1)]
		public string ProductId { get; }

		[JsonProperty(Order = 2)]
		public string VersionSheetFile { get; }

		[JsonProperty(Order = 3)]
		public string PublicKey { get; }

		[JsonProperty(Order = 4)]
		public IReadOnlyList<IntegrityFolder> IntegrityFolders { get; }

		[JsonProperty(Order = 5)]
		public IReadOnlyList<IntegrityFolder> ExcludeIntegrityFolderNames { get; }
	}
}
