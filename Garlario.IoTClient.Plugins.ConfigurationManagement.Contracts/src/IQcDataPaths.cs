/*
 * Declares settable path settings: an array of source paths and one archive path.
 */
namespace Garlario.IoTClient.Plugins.ConfigurationManagement.Contracts;

public interface IQcDataPaths
{
    string[] SourcePaths { get; set; }
    string ArchivePath { get; set; }
}
