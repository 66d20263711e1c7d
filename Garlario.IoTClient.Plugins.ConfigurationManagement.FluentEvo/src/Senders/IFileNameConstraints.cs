/*
 * A folder, an extension and a check that accepts matching file names.
 */
namespace Garlario.IoTClient.Plugins.ConfigurationManagement.FluentEvo.Senders
{
    public interface IFileNameConstraints
    {
        string Extension { get; }

        string FilePath { get; }

        bool Check(string fileName);
    }
}
