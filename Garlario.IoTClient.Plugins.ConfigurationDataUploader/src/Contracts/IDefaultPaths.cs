/*
 * Exposes read-only path settings: three plain string paths plus hardware and system configuration
 * directories, each kept in a map keyed by PlatformTypes.
 */
namespace Garlario.IoTClient.Plugins.ConfigurationDataUploader.Contracts;

using System.Collections.Generic;
using System.IO;
using System.Diagnostics.CodeAnalysis;

[ExcludeFromCodeCoverage]
public interface IDefaultPaths
{
    string OptionalFilePath { get; }
    string QcDataPath { get; }
    string QcDataArchivePath { get; }
    Dictionary<PlatformTypes, DirectoryInfo> HardwarePaths { get; }
    Dictionary<PlatformTypes, DirectoryInfo> SystemConfigPaths { get; }
}
