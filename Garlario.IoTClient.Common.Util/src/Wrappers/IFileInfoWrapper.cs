/*
 * File version lookup: GetVersionInfo yields a wrapper for the given path, whose FileVersion and
 * FileName are read.
 */
namespace Garlario.IoTClient.Common.Util.Wrappers
{
    public interface IFileInfoWrapper
    {
        IFileInfoWrapper GetVersionInfo(string installationPath);

        string FileVersion { get; }

        string FileName { get; }

        string GetFileExtension(string exeFileName);

        string GetFileInfoName(string exeFileName);
    }
}
