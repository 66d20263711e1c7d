/*
 * Signs arbitrary content and checks such signatures, keeping every signing detail in a string
 * metadata dictionary that travels with the content. Content becomes bytes in one of two ways:
 * ordinary objects are XML-serialized, and a Stream is read through a wrapper that rewrites
 * ampersand bytes. ComputeDataToSign then takes the SHA-512 digest of those bytes and appends the
 * user id and serial number. Sign hands that buffer to the crypto provider and records user, date,
 * serial, public key, Base64 signature and signing type. VerifySignature reads these entries back,
 * rebuilds the same buffer and asks the provider to check it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Garlario.MAP.Common.Units.Guards;
using Garlario.MAP.Contracts.Services.Cryptography;

namespace Garlario.MAP.Services.Cryptography
{
    internal sealed class SigningService : ISigningService
    {
        /// <summary>
        /// Supplies the default signing key and the list of public keys that verification accepts.
        /// </summary>
        private readonly ICryptoConfiguration _configuration;
        private readonly ICryptoProvider _provider;

        /// <summary>
        /// Metadata keys written by Sign and read by VerifySignature; renaming any of them breaks
        /// verification of content signed earlier.
        /// </summary>
        private const string Date = "Date";
        private const string PublicKey = "PublicKey";
        private const string SerialNumber = "SerialNumber";
        private const string Signature = "Signature";
        private const string User = "User";

        public SigningService([NotNull] ICryptoConfiguration configuration, [NotNull] ICryptoProvider provider)
        {
            PreCondition.AssertNotNull(configuration, nameof(configuration));
            PreCondition.AssertNotNull(provider, nameof(provider));

            _configuration = configuration;
            _provider = provider;
        }

        public void Sign([NotNull] object content, [NotNull] IDictionary<string, string> metadata, [NotNull] string userId)
        {
            Sign(content, metadata, _configuration.ApplicationKey, userId);
        }

        public void Sign([NotNull] object content, [NotNull] IDictionary<string, string> metadata, [NotNull] string userId, [CanBeNull] string serialNumber)
        {
            Sign(content, metadata, _configuration.ApplicationKey, userId, serialNumber);
        }

        public void Sign([NotNull] object content, [NotNull] IDictionary<string, string> metadata, [NotNull] PrivateKey privateKey, [NotNull] string userId)
        {
            Sign(content, metadata, privateKey, userId, null);
        }

        public void Sign([NotNull] object content, [NotNull] IDictionary<string, string> metadata, [NotNull] PrivateKey privateKey, [NotNull] string userId, [CanBeNull] string serialNumber)
        {
            PreCondition.AssertNotNull(content, nameof(content));
            PreCondition.AssertNotNull(metadata, nameof(metadata));
            PreCondition.AssertNotNull(privateKey, nameof(privateKey));
            PreCondition.AssertNotNullOrEmpty(userId, nameof(userId));

            // The entries below are written in place, so a read-only dictionary is rejected before
            // any work is done.
            if (metadata.IsReadOnly)
            {
                throw new ArgumentException("The metadata for the content must be writable.", nameof(metadata));
            }

            // Sortable format without an offset, which verification parses back assuming UTC. The
            // date is stored next to the signature but is not part of the signed bytes.
            var date = DateTime.UtcNow.ToString("s");
            var dataToSign = ComputeDataToSign(content, userId, serialNumber);
            var signature = _provider.SignData(dataToSign.ToArray(), privateKey);
            metadata[User] = userId;
            metadata[Date] = date;

            // A null serial adds no entry, and ComputeDataToSign treats null as empty.
            // Verification reads a missing entry as null, so it rebuilds the same bytes.
            if (serialNumber != null)
            {
                metadata[SerialNumber] = serialNumber;
            }

            // Storing the public key lets the verifier check the signature without knowing the key
            // in advance. Whether that key is trusted is decided separately, against the accepted
            // key list.
            metadata[PublicKey] = _provider.ExtractPublicKey(privateKey).Key;
            metadata[Signature] = Convert.ToBase64String(signature);
            metadata["SigningType"] = _provider.SigningType;
        }

        public SignatureInfo VerifySignature([NotNull] object content, [NotNull] IReadOnlyDictionary<string, string> metadata)
        {
            return VerifySignature(content, metadata, _configuration.ValidPublicKeys);
        }

        public SignatureInfo VerifySignature([NotNull] object content, [NotNull] IReadOnlyDictionary<string, string> metadata, [NotNull] PublicKey publicKey)
        {
            return VerifySignature(content, metadata, new[] { publicKey });
        }

        /// <summary>
        /// Rebuilds the signed bytes from the content and the stored user and serial, then checks
        /// them against the stored signature and key. A missing required entry, bad Base64, a
        /// failed check or an unparsable date each end in CryptographicException. A valid signature
        /// made with a key outside publicKeys raises ArgumentException.
        /// </summary>
        private SignatureInfo VerifySignature([NotNull] object content, [NotNull] IReadOnlyDictionary<string, string> metadata, [NotNull] IReadOnlyList<PublicKey> publicKeys)
        {
            PreCondition.AssertNotNull(content, nameof(content));
            PreCondition.AssertNotNull(metadata, nameof(metadata));

            SignatureInfo signatureInfo;

            try
            {
                var user = metadata[User];
                var date = metadata[Date];
                var publicKey = new PublicKey(metadata[PublicKey]);
                var signature = metadata[Signature];
                metadata.TryGetValue(SerialNumber, out var serialNumber);

                var dataToSign = ComputeDataToSign(content, user, serialNumber);

                if (!_provider.VerifyData(dataToSign.ToArray(), Convert.FromBase64String(signature), publicKey))
                {
                    throw new CryptographicException("The signature is invalid.");
                }

                if (!DateTime.TryParse(date, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var parsedDate))
                {
                    throw new CryptographicException($"The signature is broken because of invalid date {date} format");
                }

                signatureInfo = new SignatureInfo(signature, _provider.SigningType, parsedDate, user, publicKey, serialNumber);
            }
            catch (FormatException ex)
            {
                throw new CryptographicException("The signature is broken", ex);
            }
            catch (KeyNotFoundException ex)
            {
                throw new CryptographicException("The signature is broken", ex);
            }

            // Key acceptance is checked only after the signature has proved valid, and Contains
            // relies on PublicKey's own equality.
            if (publicKeys == null || !publicKeys.Contains(signatureInfo.PublicKey))
            {
                throw new ArgumentException(string.Format("The given content is signed with the public key {0} but this key is not accepted.", signatureInfo.PublicKey), nameof(metadata));
            }

            return signatureInfo;
        }

        /// <summary>
        /// Builds the signed buffer: the 64-byte SHA-512 digest of the content bytes, followed by
        /// the UTF-8 bytes of userId concatenated with serialNumber. For example, user "u1" with
        /// serial "42" appends "u142", while a null serial appends just "u1". The stream is rewound
        /// to position 0 before it is returned.
        /// </summary>
        private static MemoryStream ComputeDataToSign(object content, string userId, [CanBeNull] string serialNumber)
        {
            var idString = userId + serialNumber;

            var dataStream = new MemoryStream();

            var dataContent = GetXmlStream(content);

            try
            {
                using (var hasher = new SHA512Managed())
                {
                    // Setting Position on the wrapper seeks the caller's stream, so a Stream
                    // passed as content is hashed from its start and must be seekable.
                    dataContent.Position = 0;
                    var dataHash = hasher.ComputeHash(dataContent);
                    dataStream.Write(dataHash, 0, dataHash.Length);
                }
            }
            catch (XmlException)
            {
                dataStream.Position = 0;
                dataContent.Position = 0;
                dataContent.CopyTo(dataStream);
            }
            finally
            {
                // Disposing the wrapper leaves the caller's stream open, because the wrapper does
                // not override Dispose and never forwards it.
                dataContent.Dispose();
            }

            var idBytes = Encoding.UTF8.GetBytes(idString);
            dataStream.Write(idBytes, 0, idBytes.Length);

            dataStream.Position = 0;

            return dataStream;
        }

        /// <summary>
        /// Ordinary objects are serialized with XmlSerializer for their runtime type, so signer and
        /// verifier must serialize identically for signatures to match. Streams are wrapped instead
        /// of serialized.
        /// </summary>
        private static Stream GetXmlStream(object content)
        {
            if (content is Stream stream)
            {
                return new XmlSanitizerStream(stream);
            }

            var dataContent = new MemoryStream();
            var xmlSerializer = new XmlSerializer(content.GetType());
            xmlSerializer.Serialize(dataContent, content);
            dataContent.Position = 0;

            return dataContent;
        }

        /// <summary>
        /// Wrapper that forwards every member to the wrapped stream, except that Read replaces
        /// '&amp;' bytes in the buffer with '^' before they are hashed.
        /// </summary>
        private class XmlSanitizerStream : Stream
        {
            private readonly Stream _wrappedStream;

            public XmlSanitizerStream(Stream wrappedStream)
            {
                _wrappedStream = wrappedStream;
            }

            public override void Flush()
            {
                _wrappedStream.Flush();
            }

            public override long Seek(long offset, SeekOrigin origin)
            {
                return _wrappedStream.Seek(offset, origin);
            }

            public override void SetLength(long value)
            {
                _wrappedStream.SetLength(value);
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                var readBytes = _wrappedStream.Read(buffer, offset, count);
                for (var i = 0; i < count; i++)
                {
                    if (buffer[i] == (byte)'&')
                    {
                        buffer[i] = (byte)'^';
                    }
                }

                return readBytes;
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                _wrappedStream.Write(buffer, offset, count);
            }

            public override bool CanRead => _wrappedStream.CanRead;

            public override bool CanSeek => _wrappedStream.CanSeek;

            public override bool CanWrite => _wrappedStream.CanWrite;

            public override long Length => _wrappedStream.Length;

            public override long Position
            {
                get => _wrappedStream.Position;
                set => _wrappedStream.Position = value;
            }
        }
    }
}
