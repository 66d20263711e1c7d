using System.IdentityModel.Tokens.Jwt;
using System.Reflection;
using System.Security.Cryptography;
using Garlario.IoTClient.Core.IoTClient.IntegrityCheck;
using Microsoft.IdentityModel.Tokens;

namespace Garlario.IoTClient.Security.Tests;

public class IntegrityCheckServiceTests
{
    // Check() itself never gets a token here (the native stand-in refuses, see the host tests), so the
    // token check behind it is called directly: issuer, audience and lifetime are right, the key is not.
    [Fact]
    public void A_token_signed_with_another_key_fails_validation_against_the_embedded_public_key()
    {
        using var otherKey = RSA.Create(2048);
        var token = new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(
            "garlario-issuer", "garlario-audience", null, DateTime.UtcNow, DateTime.UtcNow.AddHours(1),
            new SigningCredentials(new RsaSecurityKey(otherKey), SecurityAlgorithms.RsaSha256)));
        var verifyToken = typeof(IntegrityCheckService).GetMethod("VerifyToken", BindingFlags.NonPublic | BindingFlags.Static)!;

        Assert.Null(verifyToken.Invoke(null, [token]));
    }
}
