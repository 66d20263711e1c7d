/*
 * Holds three file path strings: hardware, QC data and instrument configuration.
 */
namespace Garlario.IoTClient.Plugins.ConfigurationDataUploader.DTO;

internal class ConfigFiles
{
    public string HardwareFilePath { get; set; }
    public string QcDataFilePath { get; set; }
    public string InstrumentConfigFilePath { get; set; }
}
