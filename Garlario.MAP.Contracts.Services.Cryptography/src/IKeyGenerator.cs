using Garlario.MAP.Common.Units.Guards;

namespace Garlario.MAP.Contracts.Services.Cryptography
{
    /// <summary>
    /// Service for generating new keys.
    /// Dependending on the implementation, these keys may be stored internally.
    /// </summary>
    public interface IKeyGenerator
    {
        /// <summary>
        /// Generate a private key and store it in the key generator.
        /// </summary>
        /// <returns>The generated private key.</returns>
        PrivateKey GenerateNewKey();

        /// <summary>
        /// Get the private key stored in the key generator.
        /// If no key has been generated yet, generate one and return it.
        /// </summary>
        /// <returns>The stored PrivateKey</returns>
        PrivateKey GetOrCreateStoredKey();

        /// <summary>
        /// Extract the PublicKey from the given private key.
        /// </summary>
        /// <param name="privateKey">The private key to extract the public from.</param>
        /// <returns>The public key that originates from the provided private key.</returns>
        PublicKey ExtractPublicKey([NotNull] PrivateKey privateKey);
    }
}
