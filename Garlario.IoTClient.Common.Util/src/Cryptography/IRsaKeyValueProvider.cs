namespace Garlario.IoTClient.Common.Util.Cryptography
{
    /// <summary>
    /// Converts a PEM encoded RSA public key into the RSA key value XML that RSA.FromXmlString reads.
    /// </summary>
    public interface IRsaKeyValueProvider
    {
        string DecodePemKey(string pem);
    }
}
