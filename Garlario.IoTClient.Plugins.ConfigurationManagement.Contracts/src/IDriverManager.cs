/*
 * Declares one void operation whose only input is a sequence of SoftwarePackage models.
 */
using System.Collections.Generic;
using Garlario.IoTClient.Plugins.ConfigurationManagement.Contracts.Models;

namespace Garlario.IoTClient.Plugins.ConfigurationManagement.Contracts;

public interface IDriverManager
{
    void FindAndAttachDrivers(IEnumerable<SoftwarePackage> packages);
}
