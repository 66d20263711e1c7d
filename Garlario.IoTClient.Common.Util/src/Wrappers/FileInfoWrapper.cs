/*
 * Exposes file version and path details behind IFileInfoWrapper. The parameterless instance from
 * the container holds no version data and serves as a factory: GetVersionInfo builds a new wrapper
 * that loads FileVersionInfo for the given path. Only those instances return FileVersion and
 * FileName; on the container's instance both are null.
 */
using System.Diagnostics;
using System.IO;

namespace Garlario.IoTClient.Common.Util.Wrappers
{
    internal class FileInfoWrapper : IFileInfoWrapper
    {
        private readonly FileVersionInfo _versionInfo;
        public FileInfoWrapper()
        {
            // Required parameterless constructor for DI container to register service.
        }
        internal FileInfoWrapper(string installationPath)
        {
            _versionInfo = FileVersionInfo.GetVersionInfo(installationPath);
        }

        public IFileInfoWrapper GetVersionInfo(string installationPath)
        {
            return new FileInfoWrapper(installationPath);
        }

        public string FileVersion => _versionInfo?.FileVersion;
        public string FileName => _versionInfo?.FileName;

        public string GetFileExtension(string exeFileName)
        {
            return new FileInfo(exeFileName).Extension;
        }

        public string GetFileInfoName(string exeFileName)
        {
            return new FileInfo(exeFileName).Name;
        }
    }
}
