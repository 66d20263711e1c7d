/*
 * Calls the 64-bit native library's wide-character exports, handing each one a pre-sized
 * StringBuilder that the native code fills.
 */
namespace Garlario.IoTClient.SoftwareSecurityModule.Wrapper
{
    using System.Runtime.InteropServices;
    using System.Text;

    public class SoftwareSecurityNativeWrapper : ISoftwareSecurityNativeWrapper
    {
        [DllImport("Garlario.IoTClient.SoftwareSecurityModule.Native64.dll", CharSet = CharSet.Unicode)]
        private static extern bool GetTokenW(StringBuilder buffer, uint dwSizeBuf);

        [DllImport("Garlario.IoTClient.SoftwareSecurityModule.Native64.dll", CharSet = CharSet.Unicode)]
        private static extern bool GetAccessKeyW(StringBuilder key, StringBuilder buffer, uint dwSizeBuf);

        public bool TryGetToken(out StringBuilder token)
        {
            // The buffer holds 65,535 characters, and that capacity is passed as the size limit
            // the native side may write.
            var buffer = new StringBuilder(ushort.MaxValue);

            // The out value is assigned before the call, so callers get the buffer even when the
            // native result is false.
            token = buffer;
            return GetTokenW(buffer, (uint) buffer.Capacity);
        }

        public bool TryGetAccessKey(string key, out StringBuilder accessKey)
        {
            // The key is passed as a StringBuilder to match the GetAccessKeyW signature.
            var mutableKey = new StringBuilder(key);
            var buffer = new StringBuilder(ushort.MaxValue);

            accessKey = buffer;
            return GetAccessKeyW(mutableKey, buffer, (uint) buffer.Capacity);
        }
    }
}
