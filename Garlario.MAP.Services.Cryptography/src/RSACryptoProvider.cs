/*
 * Generates RSA keys and signs and verifies data with SHA-256, passing keys around as
 * RSACryptoServiceProvider XML strings. Each sign or verify call builds a fresh provider from the
 * key's XML, uses it once and disposes it, so no key state is kept between calls.
 */
using System;
using System.Security.Cryptography;
using Garlario.MAP.Common.Units.Guards;
using Garlario.MAP.Contracts.Services.Cryptography;

namespace Garlario.MAP.Services.Cryptography
{
    internal class RSACryptoProvider : ICryptoProvider
    {
        /// <summary>
        /// Size used for newly created keys; when a key is imported from XML, the imported key's
        /// own size takes its place.
        /// </summary>
        private const int KeySize = 2048;

        private static RSACryptoServiceProvider CreateCryptoServiceProvider(PrivateKey privateKey)
        {
            PreCondition.AssertNotNull(privateKey, nameof(privateKey));

            var provider = new RSACryptoServiceProvider(KeySize);
            provider.FromXmlString(privateKey.Key);
            return provider;
        }

        private static RSACryptoServiceProvider CreateCryptoServiceProvider(PublicKey publicKey)
        {
            PreCondition.AssertNotNull(publicKey, nameof(publicKey));

            var provider = new RSACryptoServiceProvider(KeySize);
            provider.FromXmlString(publicKey.Key);
            return provider;
        }

        /// <summary>
        /// ToXmlString(true) exports the private parameters as well, so the returned key can both
        /// sign and yield its public half.
        /// </summary>
        public PrivateKey GenerateNewKey()
        {
            // Do not use the constructor with CspParameters and RSACryptoServiceProvider
            // Or we will get an PlatformNotSupportedException
            using (var provider = new RSACryptoServiceProvider(KeySize))
            {
                return new PrivateKey(provider.ToXmlString(true));
            }
        }

        public byte[] SignData(byte[] data, PrivateKey privateKey)
        {
            using (var provider = CreateCryptoServiceProvider(privateKey))
            using (var hasher = new SHA256Managed())
            {
                // The data is hashed with SHA-256 and that hash is signed with the private key;
                // the result is the raw signature bytes.
                return provider.SignData(data, hasher);
            }
        }

        public bool VerifyData(byte[] data, byte[] signature, PublicKey publicKey)
        {
            using (var provider = CreateCryptoServiceProvider(publicKey))
            using (var hasher = new SHA256Managed())
            {
                // Returns false rather than throwing when the signature does not match the data
                // under this public key.
                return provider.VerifyData(data, hasher, signature);
            }
        }

        /// <summary>
        /// Reads the RSA key held in the named CSP key container, or creates it there on first use,
        /// so repeated calls return the same key; NoPrompt keeps the CSP from showing any UI.
        /// </summary>
        public PrivateKey GetOrCreateStoredKey()
        {
            var csp = new CspParameters
            {
                Flags = CspProviderFlags.NoPrompt
            };

            csp.KeyContainerName = "Garlario.MAP.Cryptography";
            using (var rsa = new RSACryptoServiceProvider(KeySize, csp))
            {
                return new PrivateKey(rsa.ToXmlString(true));
            }
        }

        public PublicKey ExtractPublicKey(PrivateKey privateKey)
        {
            PreCondition.AssertNotNull(privateKey, nameof(privateKey));

            try
            {
                var cryptoProvider = new RSACryptoServiceProvider(KeySize);
                cryptoProvider.FromXmlString(privateKey.Key);
                // ToXmlString(false) keeps only the public modulus and exponent.
                return new PublicKey(cryptoProvider.ToXmlString(false));
            }
            catch (CryptographicException ex)
            {
                throw new ArgumentException("Private key is invalid", nameof(privateKey), ex);
            }
        }

        public string SigningType => "RSA";
    }
}
