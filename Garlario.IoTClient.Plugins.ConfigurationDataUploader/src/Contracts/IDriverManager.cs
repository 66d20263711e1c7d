/*
 * Declares one call that SoftwareFinder makes with its collected packages and platform before
 * filtering.
 */
namespace Garlario.IoTClient.Plugins.ConfigurationDataUploader.Contracts;

using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using DTO;

[ExcludeFromCodeCoverage]
public interface IDriverManager
{
    void FindAndAttachDrivers(IEnumerable<SoftwarePackage> packages, PlatformTypes platform);
}
