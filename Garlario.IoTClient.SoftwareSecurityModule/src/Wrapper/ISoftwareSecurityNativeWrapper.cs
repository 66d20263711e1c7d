/*
 * Abstracts the native calls so each reports success as a bool and returns its text through a
 * StringBuilder.
 */
namespace Garlario.IoTClient.SoftwareSecurityModule.Wrapper
{
    using System.Text;

    public interface ISoftwareSecurityNativeWrapper
    {
        bool TryGetToken(out StringBuilder token);

        bool TryGetAccessKey(string key, out StringBuilder accessKey);
    }
}
