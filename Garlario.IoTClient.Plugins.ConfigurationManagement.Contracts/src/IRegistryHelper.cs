/*
 * Declares a lookup taking a registry key abstraction and a product code, returning a nullable
 * Guid that may be absent.
 */
using Garlario.IoTClient.Common.Services.Registry;
using System;
using Garlario.IoTClient.Plugins.ConfigurationManagement.Contracts;

namespace Garlario.IoTClient.Plugins.ConfigurationManagement.Contracts
{
    public interface IRegistryHelper
    {
        Guid? GetUpgradeCode(IRegistryKey registryKey, string productCode);
    }
}
