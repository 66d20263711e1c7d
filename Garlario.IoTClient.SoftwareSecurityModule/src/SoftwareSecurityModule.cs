/*
 * Produces a security token or an access key as a string. Each request first refreshes the
 * canonicalized version-sheet file through the XML transform, then asks the native wrapper for the
 * value. Every failure from the native side, whether a false result or an exception, reaches the
 * caller as a SoftwareSecurityException.
 */
namespace Garlario.IoTClient.SoftwareSecurityModule
{
    using System;
    using Contracts;
    using Contracts.Exceptions;
    using MAP.Common.Units.Guards;
    using Wrapper;
    using Xml;

    public class SoftwareSecurityModule : ISoftwareSecurityModule
    {
        private readonly IXmlDigitalSignatureTransform _xmlDigitalSignatureTransform;
        private readonly ISoftwareSecurityNativeWrapper _softwareSecurityNativeWrapper;

        public SoftwareSecurityModule([NotNull]ISoftwareSecurityNativeWrapper softwareSecurityNativeWrapper,
            [NotNull] IXmlDigitalSignatureTransform xmlDigitalSignatureTransform)
        {
            PreCondition.AssertNotNull(xmlDigitalSignatureTransform, nameof(xmlDigitalSignatureTransform));
            PreCondition.AssertNotNull(softwareSecurityNativeWrapper, nameof(softwareSecurityNativeWrapper));
            _xmlDigitalSignatureTransform = xmlDigitalSignatureTransform;
            _softwareSecurityNativeWrapper = softwareSecurityNativeWrapper;
        }

        public string GetToken()
        {
            // Runs before the native call on every request. Transform logs and swallows its own
            // errors, so a failed refresh does not stop token generation.
            _xmlDigitalSignatureTransform.Transform();

            try
            {
                if (!_softwareSecurityNativeWrapper.TryGetToken(out var token))
                {
                    throw new SoftwareSecurityException("Failed to generate the token");
                }

                return token.ToString();
            }
            catch (Exception exception)
            {
                // This also catches the exception thrown just above for a false result. That case
                // therefore arrives wrapped twice, with this message outside and "Failed to
                // generate the token" as the inner exception.
                throw new SoftwareSecurityException("Failed generation of security token", exception);
            }
        }

        public string GetAccessKey(string key)
        {
            // Same order as GetToken: refresh the transform file, then call native code, with the
            // same double wrapping when the result is false.
            _xmlDigitalSignatureTransform.Transform();

            try
            {
                if (!_softwareSecurityNativeWrapper.TryGetAccessKey(key, out var accessKey))
                {
                    throw new SoftwareSecurityException("Failed to generate an access key");
                }

                return accessKey.ToString();
            }
            catch (Exception exception)
            {
                throw new SoftwareSecurityException("Failed generation of security access key", exception);
            }
        }
    }
}
