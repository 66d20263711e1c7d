/*
 * Declares a lookup from registry key and product code to a nullable Guid.
 */
namespace Garlario.IoTClient.Plugins.ConfigurationDataUploader.Contracts;

using System;
using System.Diagnostics.CodeAnalysis;
using Common.Services.Registry;

[ExcludeFromCodeCoverage]
public interface IRegistryHelper
{
    Guid? GetUpgradeCode(IRegistryKey registryKey, string productCode);
}
