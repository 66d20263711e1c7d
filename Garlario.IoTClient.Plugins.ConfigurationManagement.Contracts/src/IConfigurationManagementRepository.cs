/*
 * Declares a settable store for a package sequence, an instrument id, previously sent items as one
 * string, and software info, plus a parameterless SaveChanges.
 */
using System.Collections.Generic;
using Garlario.IoTClient.Plugins.ConfigurationManagement.Contracts.Models;

namespace Garlario.IoTClient.Plugins.ConfigurationManagement.Contracts;

public interface IConfigurationManagementRepository
{
    IEnumerable<SoftwarePackage> Data { get; set; }

    InstrumentId InstrumentId { get; set; }

    void SaveChanges();

    string PreviousSentItems { get; set; }
    SoftwareInfo SoftwareInfo { get; set; }
}
