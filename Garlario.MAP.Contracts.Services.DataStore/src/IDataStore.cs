using System;
using System.Collections.Generic;
using System.IO;
using Garlario.MAP.Common.Units.Guards;

namespace Garlario.MAP.Contracts.Services.DataStore
{
    /// <summary>
    /// Reads, writes and deletes named records, kept per record type.
    /// </summary>
    public interface IDataStore : IReadOnlyDataStore
    {
        void Delete([NotNull] string name, [NotNull] Type type);

        /// <summary>Opens the record to append to it; the caller owns the returned stream.</summary>
        [NotNull]
        Stream OpenToWrite([NotNull] string name, [NotNull] Type type);

        /// <summary>The caller owns the returned stream.</summary>
        [NotNull]
        Stream OpenToWrite([NotNull] string name, [NotNull] Type type, WriteMode writeMode);

        void Write<TContent>([NotNull] string name, [NotNull] TContent content, [CanBeNull] IReadOnlyDictionary<string, string> metadata)
            where TContent : class;

        void WriteMetadata<TContent>([NotNull] string name, [NotNull] IReadOnlyDictionary<string, string> metadata)
            where TContent : class;
    }
}
