using Garlario.MAP.Common.Units.Guards;
using Garlario.MAP.Contracts.Services.Cryptography;
using System.Diagnostics.CodeAnalysis;

namespace Garlario.MAP.Services.Cryptography
{
    /// <summary>
    /// A signature from SignData is checked by passing the same data and the matching public key to
    /// VerifyData. A mismatch comes back as false, so callers must test the result.
    /// </summary>
    public interface ICryptoProvider : IKeyGenerator
    {
        /// <summary>
        /// Gets the type of the signing.
        /// </summary>
        /// <value>
        /// The type of the signing.
        /// </value>
        string SigningType { get; }

        /// <summary>
        /// Signs the data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="privateKey">The private key.</param>
        /// <returns>The signature.</returns>
        byte[] SignData(byte[] data, PrivateKey privateKey);

        /// <summary>
        /// Verifies the data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="signature">The signature.</param>
        /// <param name="publicKey">The public key.</param>
        /// <returns>
        ///   <c>true</c> if the data is valid, otherwise <c>false</c>
        /// </returns>
        bool VerifyData(byte[] data, byte[] signature, PublicKey publicKey);
    }
}
