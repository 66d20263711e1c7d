/*
 * Holds where hardware info files are looked for. The default is a path under common application
 * data ending in a serial-number placeholder name.
 */
namespace Garlario.IoTClient.Plugins.ConfigurationManagement.FluentEvo
{
    using System;
    using System.IO;

    public class SystemInfo
    {
        public string HardwareInfoFilePath { get; set; } = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "Garlario",
                "VisionX",
                "ServiceSW", "InstrumentInformation") + @"\InstrumentInfoFluentNovo<serialnum>.xml";
    }
}
