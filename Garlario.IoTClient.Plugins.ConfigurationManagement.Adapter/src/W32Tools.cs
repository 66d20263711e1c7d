namespace Garlario.IoTClient.Plugins.ConfigurationManagement.Adapter
{
    using System;
    using System.Runtime.InteropServices;
    using System.Text;

    /// <summary>
    /// This is any free taken directly from the windows libraries
    /// this way those functions will always be available, independently from MS
    /// providing it.
    /// </summary>
    internal class W32Tools : IW32Tools
    {
        private const int MaxNoOfAllowedCharter = 500;

        /// <summary>
        /// Retrieves a string from the specified section of an initialization file.
        /// </summary>
        /// <param name="section">The section.</param>
        /// <param name="entry">The entry.</param>
        /// <param name="def">The default.</param>
        /// <param name="dest">The dest.</param>
        /// <param name="maxChar">The max character.</param>
        /// <param name="filename">The filename.</param>
        /// <returns>Number of characters copied (excluding terminator).</returns>
        [DllImport("Kernel32.dll", CharSet = CharSet.Unicode)]
        internal static extern uint GetPrivateProfileStringW(
            string section,
            string entry,
            string def,
            StringBuilder dest,
            uint maxChar,
            string filename);

        /// <inheritdoc />
        public string GetString(string section, string entry, string def, string filename)
        {
            if (string.IsNullOrEmpty(entry))
            {
                throw new ArgumentNullException(nameof(entry));
            }

            string result;

            try
            {
                var stringBuilder = new StringBuilder(MaxNoOfAllowedCharter);
                // One slot is left for the terminating null, so the value read is at most 499
                // characters.
                // An empty value gives an empty string, not the default, even when a default was
                // passed.
                if (GetPrivateProfileStringW(section, entry, def, stringBuilder, MaxNoOfAllowedCharter - 1, filename) < 1)
                {
                    return string.Empty;
                }

                result = stringBuilder.ToString();
            }
            catch (Exception)
            {
                // The default is returned only when the native call throws, for example when the
                // DLL cannot be loaded.
                result = def;
            }

            return result;
        }
    }
}
