using System.Collections.Generic;
using Garlario.MAP.Common.Units.Guards;

namespace Garlario.MAP.Contracts.Services.Cryptography
{
    /// <summary>
    /// Service for creating and verifying signatures.
    /// </summary>
    public interface ISigningService
    {
        /// <summary>
        /// Create a signature for some content with metadata.
        /// This overload will search for a cached key store for the given user (specified by userId).
        /// If no such key exists, a new one will be generated.
        /// </summary>
        /// <param name="content">The content to sign.</param>
        /// <param name="metadata">The metadata to sign.</param>
        /// <param name="userId">Id of the logged on user or service handling the signing operation.</param>
        void Sign(
            [NotNull] object content,
            [NotNull] IDictionary<string, string> metadata,
            [NotNull] string userId);

        /// <summary>
        /// Create a signature for some content with metadata.
        /// This overload will search for a cached key store for the given user (specified by userId).
        /// If no such key exists, a new one will be generated.
        /// It also allows to specify a serial number, e.g. from a hardware key.
        /// </summary>
        /// <param name="content">The content to sign.</param>
        /// <param name="metadata">The metadata to sign.</param>
        /// <param name="userId">Id of the logged on user or service handling the signing operation.</param>
        /// <param name="serialNumber">Serial number of the device which handles the signing operation.</param>
        void Sign(
            [NotNull] object content,
            [NotNull] IDictionary<string, string> metadata,
            [NotNull] string userId,
            [CanBeNull] string serialNumber);

        /// <summary>
        /// Create a signature for some content with metadata.
        /// This overload will explicitly use the key store provided via privateKey.
        /// </summary>
        /// <param name="content">The content to sign.</param>
        /// <param name="metadata">The metadata to sign.</param>
        /// <param name="privateKey">The keystore to search for the key to use.</param>
        /// <param name="userId">Id of the logged on user or service handling the signing operation.</param>
        void Sign(
            [NotNull] object content,
            [NotNull] IDictionary<string, string> metadata,
            [NotNull] PrivateKey privateKey,
            [NotNull] string userId);

        /// <summary>
        /// Create a signature for some content with metadata.
        /// This overload will explicitly use the key store provided via privateKey.
        /// It also allows to specify a serial number, e.g. from a hardware key.
        /// </summary>
        /// <param name="content">The content to sign.</param>
        /// <param name="metadata">The metadata to sign.</param>
        /// <param name="privateKey">The keystore to search for the key to use.</param>
        /// <param name="userId">Id of the logged on user or service handling the signing operation.</param>
        /// <param name="serialNumber">Serial number of the device which handles the signing operation.</param>
        void Sign(
            [NotNull] object content,
            [NotNull] IDictionary<string, string> metadata,
            [NotNull] PrivateKey privateKey,
            [NotNull] string userId,
            [CanBeNull] string serialNumber);

        /// <summary>
        /// Validate the signature on an anonymous object.
        /// Return metadata about the involved steps while verifying the signature.
        /// </summary>
        /// <param name="content">The content of the record being validated.</param>
        /// <param name="metadata">Additional metadata stored in the signature.</param>
        /// <returns>A SignatureInfo instance containing metadata about the signing procedure.</returns>
        SignatureInfo VerifySignature(
            [NotNull] object content,
            [NotNull] IReadOnlyDictionary<string, string> metadata);

        /// <summary>
        /// Validate the signature on an anonymous object using the given public key.
        /// Return metadata about the involved steps while verifying the signature.
        /// </summary>
        /// <param name="content">The content of the record being validated.</param>
        /// <param name="metadata">Additional metadata stored in the signature.</param>
        /// <param name="publicKey">The public key to use for signature validation.</param>
        SignatureInfo VerifySignature(
            [NotNull] object content,
            [NotNull] IReadOnlyDictionary<string, string> metadata,
            [NotNull] PublicKey publicKey);
    }
}
