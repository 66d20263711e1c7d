/*
 * Single entry point that the security module calls before each native token or key request.
 */
namespace Garlario.IoTClient.SoftwareSecurityModule.Xml
{
    public interface IXmlDigitalSignatureTransform
    {
        void Transform();
    }
}
