using System;
using System.Text;
using Garlario.MAP.Common.Units.Guards;

namespace Garlario.MAP.Contracts.Services.Cryptography
{
    /// <summary>
    /// Metadata about a signature.
    /// </summary>
    public class SignatureInfo
    {
        public SignatureInfo(
            [NotNull] string signature,
            [NotNull] string signingType,
            DateTime timeStamp,
            [NotNull] string userId,
            [NotNull] PublicKey publicKey,
            [CanBeNull] string serialNumber)
        {
            // SerialNumber is the only optional text, and TimeStamp is not checked, so a default
            // DateTime is accepted.
            PreCondition.AssertNotNullOrEmpty(signature, nameof(signature));
            PreCondition.AssertNotNullOrEmpty(signingType, nameof(signingType));
            PreCondition.AssertNotNullOrEmpty(userId, nameof(userId));
            PreCondition.AssertNotNull(publicKey, nameof(publicKey));

            Signature = signature;
            SigningType = signingType;
            TimeStamp = timeStamp;
            UserId = userId;
            SerialNumber = serialNumber;
            PublicKey = publicKey;
        }

        /// <summary>
        /// The cryptographically produced signature, as a base64-encoded string.
        /// </summary>
        [NotNull]
        public string Signature { get; }

        /// <summary>
        /// Informational field specifying the signing mode used in the signature pipeline.
        /// </summary>
        [NotNull]
        public string SigningType { get; }

        /// <summary>
        /// Time when the signature was created.
        /// </summary>
        [NotNull]
        public DateTime TimeStamp { get; }

        /// <summary>
        /// Id of the user who created the signature.
        /// </summary>
        [NotNull]
        public string UserId { get; }

        /// <summary>
        /// Public key which can be used to verify the signature.
        /// NOTE: don't expose in UI directly.
        /// </summary>
        [NotNull]
        public PublicKey PublicKey { get; }

        /// <summary>
        /// The serial number of a connected hardware key.
        /// </summary>
        [CanBeNull]
        public string SerialNumber { get; }

        /// <inheritdoc />
        public override string ToString()
        {
            var builder = new StringBuilder();
            // The invariant culture keeps the TimeStamp text the same on every machine. Signature
            // is left out, and PublicKey prints only its type name through KeyBase.ToString.
            builder.Append(FormattableString.Invariant(
                $"SigningType: {SigningType}, TimeStamp: {TimeStamp}, UserID: {UserId}, PublicKey: {PublicKey}"));

            // A null, empty or whitespace-only serial number adds no trailing field. For example,
            // the output ends at "PublicKey: ..." instead of ending with ", SerialNumber: ".
            if (!string.IsNullOrWhiteSpace(SerialNumber))
            {
                builder.Append(", SerialNumber: " + SerialNumber);
            }

            return builder.ToString();
        }
    }
}
