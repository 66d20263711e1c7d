/*
 * Wraps the Win32 GetPrivateProfileStringW call to read one ini value into a 500-character buffer.
 */
namespace Garlario.IoTClient.Plugins.ConfigurationDataUploader.HelperForSoftwareSender;

using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Text;
using Contracts;

[ExcludeFromCodeCoverage]
// This cannot be tested as it is windows specific functionality
internal class W32Tools : IW32Tools
{
    private const int MaxNoOfAllowedCharter = 500;
    [DllImport("Kernel32.dll", CharSet = CharSet.Unicode)]
    internal static extern uint GetPrivateProfileStringW(
        string section, string entry, string def, StringBuilder dest, uint maxChar, string filename);

    public string GetString(string section, string entry, string def, string filename)
    {
        // A null or empty entry throws before the native call is made.
        if (string.IsNullOrEmpty(entry))
        {
            throw new ArgumentNullException(nameof(entry));
        }

        string result;
        try
        {
            var stringBuilder = new StringBuilder(MaxNoOfAllowedCharter);
            // The size passed is one less than the buffer; when zero characters are copied the
            // method returns an empty string, not def.
            if (GetPrivateProfileStringW(section, entry, def, stringBuilder, MaxNoOfAllowedCharter - 1, filename) < 1)
            {
                return string.Empty;
            }

            result = stringBuilder.ToString();
        }
        catch (Exception)
        {
            // Any exception from the call, such as the DLL being unavailable, yields the caller's
            // default.
            result = def;
        }

        return result;
    }
}
