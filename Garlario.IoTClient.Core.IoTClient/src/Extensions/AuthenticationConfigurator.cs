/*
 * Registers JWT bearer authentication on the web application builder, so incoming requests are
 * authenticated against an RSA public key embedded in the code. AddAuthentications makes the
 * bearer scheme the default for both authenticating and challenging. It also points token
 * validation at IssuerSigningKeyResolver, which the JWT handler calls for each token to get the
 * signing key.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.IdentityModel.Tokens;

namespace Garlario.IoTClient.Core.IoTClient.Extensions;

public static class AuthenticationConfigurator
{
    public static void AddAuthentications(this WebApplicationBuilder builder)
    {
        builder.Services.AddAuthentication(options =>
            {
                // Both defaults name the scheme that AddJwtBearer registers under its default
                // name. Requests that give no explicit scheme are therefore authenticated and
                // challenged by the bearer handler.
                options.DefaultAuthenticateScheme = "Bearer";
                options.DefaultChallengeScheme = "Bearer";
            })
            .AddJwtBearer(options =>
            {
                // The issuer, audience and key here match those in
                // IntegrityCheckService.VerifyToken, so changing one place without the other makes
                // the two checks disagree.
                options.TokenValidationParameters = new TokenValidationParameters
                {
                    ValidateIssuerSigningKey = true,
                    IssuerSigningKeyResolver = IssuerSigningKeyResolver,
                    ValidateIssuer = true,
                    ValidIssuer = "garlario-issuer",
                    ValidateAudience = true,
                    ValidAudience = "garlario-audience",
                    ValidateLifetime = true,
                    ClockSkew = TimeSpan.Zero   //No tolerance on the expiration time of the security token.
                };
            });
    }
    

    /// <summary>
    /// Ignores the token, the key id and the parameters, and always returns a one-element array
    /// holding the embedded key, so any kid header value resolves to the same key. A new RSA
    /// instance is built on every call.
    /// </summary>
    private static RsaSecurityKey[] IssuerSigningKeyResolver(string token, SecurityToken securityToken, string kid, TokenValidationParameters parameters)
    {   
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
        rsa.ImportFromPem(publicKeyStringbuilder.ToString().ToCharArray());
        return [new RsaSecurityKey(rsa)];
    }
}
