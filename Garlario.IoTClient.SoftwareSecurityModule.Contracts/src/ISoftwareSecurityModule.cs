/*
 * Declares a contract with two string-returning methods, one taking a key.
 */
namespace Garlario.IoTClient.SoftwareSecurityModule.Contracts
{
    public interface ISoftwareSecurityModule
    {
        string GetToken();
        string GetAccessKey(string key);
    }
}
