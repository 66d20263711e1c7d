/*
 * Wraps a key string and gives keys value equality on that string, so equal strings compare and
 * hash alike as dictionary keys, while ToString prints only the type name and keeps the key text
 * out of logs.
 */
using System;
using Garlario.MAP.Common.Units.Guards;

namespace Garlario.MAP.Contracts.Services.Cryptography
{
    /// <summary>
    /// Base class for public and private keys.
    /// </summary>
    public abstract class KeyBase : IEquatable<KeyBase>
    {
        protected KeyBase([NotNull] string key)
        {
            PreCondition.AssertNotNullOrEmpty(key, nameof(key));
            Key = key;
        }

#pragma warning disable CA1716 // reserved name in some .NET versions but not in .NET standard
        /// <summary>
        /// String containing the key.
        /// </summary>
        [NotNull]
        public string Key { get; }
#pragma warning restore CA1716

        /// <inheritdoc />
        public override string ToString()
        {
            return GetType().Name;
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // Hashing the same string that Equals compares keeps equal keys in the same dictionary
            // bucket.
            return Key.GetHashCode();
        }

        /// <inheritdoc />
        public bool Equals(KeyBase other)
        {
            // A null other makes other?.Key null, which never equals the set Key, giving false.
            return string.Equals(Key, other?.Key);
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            // A non-key object becomes null through the as cast, so this returns false.
            return obj != null && Equals(obj as KeyBase);
        }
    }
}
