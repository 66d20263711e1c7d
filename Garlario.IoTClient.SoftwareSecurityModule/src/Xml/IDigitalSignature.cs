/*
 * Lets the generic transform clear a document's signature before canonicalizing it.
 */
namespace Garlario.IoTClient.SoftwareSecurityModule.Xml
{
    internal interface IDigitalSignature
    {
        string Signature { get; set; }
    }
}
