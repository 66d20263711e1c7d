using System.Collections.Generic;
using System.IO;
using Garlario.MAP.Common.Units.Guards;

namespace Garlario.MAP.Contracts.Services.DataStore
{
    /// <summary>
    /// Reads and writes record metadata (key/value notes) on any stream.
    /// </summary>
    public interface IMetadataStreamService
    {
        [NotNull]
        IReadOnlyDictionary<string, string> ReadMetadata([NotNull] Stream stream);

        void WriteMetadata([NotNull] IReadOnlyDictionary<string, string> metadata, [NotNull] Stream stream);
    }
}
