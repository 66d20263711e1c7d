/*
 * Extension that logs a byte array twice under the same key, once as uppercase two-digit hex and
 * once as characters made by casting each byte, each tagged with a type attribute. Example: bytes
 * 0x41 0x0A give "410A" and "A" followed by a newline.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.CID.Base.Communication.Shared
{
    public static class LogDataHelper
    {
        public static void ToBinaryLogData(this IDataBuilder dataBuilder, string key, byte[] value)
        {
            var sbString = new StringBuilder();
            var sbHex = new StringBuilder();

            foreach (var data in value)
            {
                sbHex.Append(data.ToString("X2", CultureInfo.InvariantCulture));
                sbString.Append((char) data);
            }

            dataBuilder.Add(key, sbHex.ToString(), new Dictionary<string, string> { { "type", "hex" } });
            dataBuilder.Add(key, sbString.ToString(), new Dictionary<string, string> { { "type", "string" } });
        }
    }
}
