/*
 * Defines read access to records identified by a name together with a type, so one name can exist
 * under several types. The generic members take the type from TContent instead of a Type argument.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Garlario.MAP.Common.Units.Guards;

namespace Garlario.MAP.Contracts.Services.DataStore
{
    /// <summary>
    /// Reads named records, kept per record type.
    /// </summary>
    public interface IReadOnlyDataStore
    {
        bool DoesNameExist([NotNull] string name, [NotNull] Type type);

        [NotNull]
        IReadOnlyList<string> GetNames([NotNull] Type type);

        /// <summary>The caller owns the returned stream.</summary>
        [NotNull]
        Stream OpenToRead([NotNull] string name, [NotNull] Type type);

        /// <summary>
        /// TContent is limited to reference types, and the result is declared never null.
        /// </summary>
        [NotNull]
        TContent Read<TContent>([NotNull] string name) where TContent : class;

        [NotNull]
        IReadOnlyDictionary<string, string> ReadMetadata<TContent>([NotNull] string name) where TContent : class;

        long GetAvailableFreeSpace();
    }
}
