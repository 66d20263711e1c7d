using Garlario.MAP.Contracts.Services.Cryptography;
using Garlario.MAP.Services.Cryptography;

namespace Garlario.MAP.Tests;

/// <summary>The crypto services composed as Services.Cryptography's DiModule joins them, with a key of the test's own.</summary>
internal sealed class Crypto : ICryptoConfiguration
{
    public Crypto(params PublicKey[] validPublicKeys)
    {
        ValidPublicKeys = validPublicKeys;
        ApplicationKey = Provider.GenerateNewKey();
        Signing = new SigningService(this, Provider);
    }

    public RSACryptoProvider Provider { get; } = new();

    public ISigningService Signing { get; }

    public PrivateKey ApplicationKey { get; }

    public IReadOnlyList<PublicKey> ValidPublicKeys { get; }
}
