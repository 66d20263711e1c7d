using System;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace Garlario.IoTClient.Common.Util.Cryptography
{
    /// <inheritdoc />
    public class RsaKeyValueProvider : IRsaKeyValueProvider
    {
        // Header and footer may sit on the same line as the key data, so they are cut out by pattern.
        private static readonly Regex PemFrame = new Regex("-----(BEGIN|END) [A-Z ]+-----|\\s", RegexOptions.Compiled);

        /// <inheritdoc />
        /// <exception cref="InvalidCryptographyKeyException">The text is no PEM encoded public key.</exception>
        public string DecodePemKey(string pem)
        {
            try
            {
                var der = Convert.FromBase64String(PemFrame.Replace(pem ?? throw new ArgumentNullException(nameof(pem)), string.Empty));
                using var rsa = RSA.Create();
                rsa.ImportSubjectPublicKeyInfo(der, out _);
                return rsa.ToXmlString(false);
            }
            catch (Exception ex) when (ex is FormatException or CryptographicException or ArgumentNullException)
            {
                throw new InvalidCryptographyKeyException(ex);
            }
        }
    }
}
