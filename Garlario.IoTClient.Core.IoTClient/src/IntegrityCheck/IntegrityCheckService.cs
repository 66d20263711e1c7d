/*
 * Checks the application's integrity by validating a JWT that the software security module
 * supplies. Check builds the security module, fetches the token and passes it to VerifyToken.
 * VerifyToken validates the signature, issuer, audience and expiry against a public key embedded
 * in the code. A null principal from VerifyToken becomes a logged error and a false result. Only
 * the exceptions caught in VerifyToken turn into false; any others, including those thrown while
 * getting the token, reach Check's caller.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using Microsoft.IdentityModel.Tokens;
using Garlario.IoTClient.Common.Util.Cryptography;
using Garlario.IoTClient.SoftwareSecurityModule;
using Garlario.IoTClient.SoftwareSecurityModule.Wrapper;
using Garlario.IoTClient.SoftwareSecurityModule.Xml;
using Garlario.MAP.Common.Units.Guards;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoTClient.Core.IoTClient.IntegrityCheck;

public class IntegrityCheckService
{
    private readonly ILoggingChannelFactory _channelFactory;
    private readonly ILoggingChannel _loggingChannel;

    public IntegrityCheckService([NotNull] ILoggingChannelFactory channelFactory)
    {
        PreCondition.AssertNotNull(channelFactory, nameof(channelFactory));

        _channelFactory = channelFactory;
        _loggingChannel = channelFactory.CreateChannel(typeof(IntegrityCheckService));
    }

    /// <summary>
    /// Gets the token and verifies the tokens integrity by reading and verifying the JWT-token's aud, iss and exp using the embedded public key.
    /// <para>If the signature, aud, iss or the exp are invalid, the check fails.</para>
    /// </summary>
    /// <returns>True if the token is valid; otherwise false.</returns>
    public bool Check()
    {
        // A new security module is built on each call instead of being kept in a field, so nothing
        // from one check is reused in the next.
        var nativeWrapper = new SoftwareSecurityNativeWrapper();
        var xmlTransform = new XmlDigitalSignatureTransform(_channelFactory);
        var securityModule = new SoftwareSecurityModule.SoftwareSecurityModule(nativeWrapper, xmlTransform);

        var result = securityModule.GetToken();
        // The returned principal only tells success from failure; its claims are not read.
        var principle = VerifyToken(result);

        if (principle is null)
        {
            _loggingChannel.Log(() => "Integrity check failed", Severity.Error);
            return false; // Integrity failure
        }
        return true; // Integrity check success.
    }

    /// <summary>
    /// Returns the validated principal, or null when the token is null, malformed or fails any
    /// validation rule.
    /// </summary>
    private static ClaimsPrincipal VerifyToken(string token)
    {
        RsaKeyValueProvider rsaProvider = new RsaKeyValueProvider();

        StringBuilder publicKeyStringbuilder = new StringBuilder()
            .Append("-----BEGIN PUBLIC KEY-----")
            .Append("MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAklzdk4eOj/V8/3h46ADT")
            .Append("\r\n")
            .Append("UUXQEW5sG8itHUdaJO+SLTb5fAa6+hPP9HWdTuJNPZB6IynhM295lKyXk2KGQv89")
            .Append("\r\n")
            .Append("sx6s95tNhiyHEn7MscjrbDuRm9oaQpnOOgxiS6nUvvBqzfwsBhjXZRZEHYDZBU+G")
            .Append("\r\n")
            .Append("rtLuToopcPs3ELAd12Zs6ZYxREEguDnk2OUNrX1SAR7KKRhrCWLojlN4nd5FD3Ei")
            .Append("\r\n")
            .Append("TpUR0bUaNkDrxzrAumcDqYqovMRrGDguvH6PFzSI8Poatlys4NMzg23a295DC/1d")
            .Append("\r\n")
            .Append("Cubp5lfgTubI1J1xDTQP5Za/rVrfmAFGK2DILqUz8++v9oEeANqLx2Zfk3WaZ9V4")
            .Append("\r\n")
            .Append("uwIDAQAB")
            .Append("-----END PUBLIC KEY-----");

        RSA rsa = RSA.Create();

        // FromXmlString takes the RSA key-value XML form, so DecodePemKey has to turn the PEM text
        // into that XML. The key is the same one AuthenticationConfigurator loads with
        // ImportFromPem, so both places must change together.
        rsa.FromXmlString(rsaProvider.DecodePemKey (publicKeyStringbuilder.ToString()));
        var key = new RsaSecurityKey(rsa);

        //Validation parameters for the JWT token
        var keyValidationParametrs = new TokenValidationParameters
        {
            ValidateIssuerSigningKey = true,
            IssuerSigningKey = key,
            ValidateIssuer = true,
            ValidIssuer = "garlario-issuer",
            ValidateAudience = true,
            ValidAudience = "garlario-audience",
            ValidateLifetime = true,
            ClockSkew = TimeSpan.Zero   //No tolerance on the expiration time of the security token.
        };
        // Validation throws instead of returning a flag. The filter turns argument errors and
        // every SecurityTokenException subtype (expired, bad signature, wrong issuer or audience)
        // into null, and lets any other exception propagate.
        try
        {
            return new JwtSecurityTokenHandler().ValidateToken(token, keyValidationParametrs, out _);

        }
        catch (Exception e) when (e is ArgumentNullException or ArgumentException or SecurityTokenDecryptionFailedException or SecurityTokenException)
        {
            return null;
        }
    }
}
