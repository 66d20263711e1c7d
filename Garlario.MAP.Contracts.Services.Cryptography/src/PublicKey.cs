using Garlario.MAP.Common.Units.Guards;

namespace Garlario.MAP.Contracts.Services.Cryptography
{
    /// <summary>
    /// Wrapper for a public key in string form, so that they can be used as identifier to
    /// pick the right keys from dictionaries.
    /// Arbitrary strings should not be implicitly converted, since it is not possible to
    /// validate whether the content actually meets the requirements for keys.
    /// Instances of this class should thus always be obtained through
    /// KeyGenerator.ExtractPublicKey and inspecting their instances should always be cumbersome
    /// ("KeyBase.Key"?!) such that they don't get accidentally logged in text format.
    /// </summary>
    public class PublicKey : KeyBase
    {
        /// <summary>
        /// Create a new PublicKey by wrapping the given string.
        /// </summary>
        /// <param name="key">The string to wrap.</param>
        public PublicKey([NotNull] string key)
            : base(key)
        {
        }
    }
}
