/*
 * Checks that RsaKeyValueProvider.DecodePemKey turns a PEM public key into RSA key XML that
 * RSA.FromXmlString accepts, and that text which is no key throws InvalidCryptographyKeyException.
 */
using System.Security.Cryptography;
using Garlario.IoTClient.Common.Util.Cryptography;

namespace Garlario.IoTClient.Core.Tests;

public class RsaKeyValueProviderTests
{
    [Fact]
    public void TheHostsEmbeddedPemKeyBecomesRsaKeyXml()
    {
        // The public key as the host's IntegrityCheckService assembles it: CRLF between the data lines,
        // none after the header or before the footer.
        var pem = "-----BEGIN PUBLIC KEY-----" + string.Join("\r\n",
            "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAklzdk4eOj/V8/3h46ADT",
            "UUXQEW5sG8itHUdaJO+SLTb5fAa6+hPP9HWdTuJNPZB6IynhM295lKyXk2KGQv89",
            "sx6s95tNhiyHEn7MscjrbDuRm9oaQpnOOgxiS6nUvvBqzfwsBhjXZRZEHYDZBU+G",
            "rtLuToopcPs3ELAd12Zs6ZYxREEguDnk2OUNrX1SAR7KKRhrCWLojlN4nd5FD3Ei",
            "TpUR0bUaNkDrxzrAumcDqYqovMRrGDguvH6PFzSI8Poatlys4NMzg23a295DC/1d",
            "Cubp5lfgTubI1J1xDTQP5Za/rVrfmAFGK2DILqUz8++v9oEeANqLx2Zfk3WaZ9V4",
            "uwIDAQAB") + "-----END PUBLIC KEY-----";

        // The XML is judged by the key it loads: a 2048-bit modulus and the exponent bytes 1, 0,
        // 1, which is 65537.
        using var rsa = RSA.Create();
        rsa.FromXmlString(new RsaKeyValueProvider().DecodePemKey(pem));

        Assert.Equal(2048, rsa.KeySize);
        Assert.Equal(new byte[] { 1, 0, 1 }, rsa.ExportParameters(false).Exponent);
    }

    [Fact]
    public void TextThatIsNoKeyIsRejected()
    {
        // Valid markers are not enough; the text between them must hold a key.
        Assert.Throws<InvalidCryptographyKeyException>(() => new RsaKeyValueProvider().DecodePemKey("-----BEGIN PUBLIC KEY-----bm8ga2V5-----END PUBLIC KEY-----"));
    }
}
