/*
 * Sign stores the signature and its fields, such as user, serial number and date, in a metadata
 * dictionary, and VerifySignature checks the object together with that metadata. The tests show
 * that changing either the content or a metadata field breaks verification. Without an explicit
 * key, verification accepts only public keys configured as valid.
 */
using System.Security.Cryptography;
using Garlario.MAP.Contracts.Services.Cryptography;

namespace Garlario.MAP.Tests;

public class SigningServiceTests
{
    /// <summary>
    /// Configured with no valid public keys, so verifying without an explicit key fails.
    /// </summary>
    private static readonly Crypto Crypto = new();

    [Fact]
    public void SignedContentVerifiesAndChangedContentFails()
    {
        var metadata = new Dictionary<string, string>();
        Crypto.Signing.Sign(new Record { Text = "data" }, metadata, Crypto.ApplicationKey, "user", "SN1");

        var publicKey = Crypto.Provider.ExtractPublicKey(Crypto.ApplicationKey);
        var info = Crypto.Signing.VerifySignature(new Record { Text = "data" }, metadata, publicKey);
        Assert.Equal(("user", "SN1", publicKey), (info.UserId, info.SerialNumber, info.PublicKey));
        // Keys do not show their text when logged.
        Assert.Equal(("PrivateKey", "PublicKey"), (Crypto.ApplicationKey.ToString(), publicKey.ToString()));

        // Changing a single letter's case in the content is enough to fail verification.
        Assert.Throws<CryptographicException>(() => Crypto.Signing.VerifySignature(new Record { Text = "Data" }, metadata, publicKey));
        // The serial number is part of what is signed, so changing it fails as well.
        metadata["SerialNumber"] = "SN2";
        Assert.Throws<CryptographicException>(() => Crypto.Signing.VerifySignature(new Record { Text = "data" }, metadata, publicKey));
    }

    [Fact]
    public void OnlyConfiguredPublicKeysAreAccepted()
    {
        // This instance lists the first instance's public key as valid, so it can verify without
        // being given one.
        var other = new Crypto(Crypto.Provider.ExtractPublicKey(Crypto.ApplicationKey));
        var metadata = new Dictionary<string, string>();
        Crypto.Signing.Sign(new Record(), metadata, "user");

        Assert.Equal("user", other.Signing.VerifySignature(new Record(), metadata).UserId);
        // The shared instance has no valid keys, so verifying without an explicit key raises
        // ArgumentException.
        Assert.Throws<ArgumentException>(() => Crypto.Signing.VerifySignature(new Record(), metadata));
    }

    [Fact]
    public void BrokenMetadataIsReported()
    {
        var metadata = new Dictionary<string, string>();
        Crypto.Signing.Sign(new Record(), metadata, "user");
        var publicKey = Crypto.Provider.ExtractPublicKey(Crypto.ApplicationKey);

        // Without the Date field, verification fails with CryptographicException.
        metadata.Remove("Date");
        Assert.Throws<CryptographicException>(() => Crypto.Signing.VerifySignature(new Record(), metadata, publicKey));
        // Sign has to write into the dictionary, so a read-only one is rejected.
        Assert.Throws<ArgumentException>(() => Crypto.Signing.Sign(new Record(), new Dictionary<string, string>().AsReadOnly() as IDictionary<string, string>, "user"));
    }
}
