/*
 * Checks whether a directory exists and lists the files in it.
 */
namespace Garlario.IoTClient.Common.Util.Wrappers
{
    public interface IDirectory
    {
        bool Exists(string path);

        string[] GetFiles(string path);
    }
}
