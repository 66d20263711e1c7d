/*
 * Declares a search that takes one PlatformType and returns a collection of SoftwarePackage
 * models.
 */
using System.Collections.Generic;
using Garlario.IoTClient.Plugins.ConfigurationManagement.Contracts.Models;

namespace Garlario.IoTClient.Plugins.ConfigurationManagement.Contracts
{
    public interface ISoftwareFinder
    {
        ICollection<SoftwarePackage> Get(PlatformType platformType);
    }
}
