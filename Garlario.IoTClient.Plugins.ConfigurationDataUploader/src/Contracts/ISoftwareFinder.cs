/*
 * Returns the software packages for a platform; SoftwareFinder implements it by reading registry
 * Uninstall keys.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Garlario.IoTClient.Plugins.ConfigurationDataUploader.DTO;

namespace Garlario.IoTClient.Plugins.ConfigurationDataUploader.Contracts;

[ExcludeFromCodeCoverage]
public interface ISoftwareFinder
{
    ICollection<SoftwarePackage> Get(PlatformTypes platform);
}
