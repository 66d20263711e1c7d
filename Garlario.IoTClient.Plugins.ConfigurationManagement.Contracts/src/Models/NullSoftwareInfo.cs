/*
 * Null-object SoftwareInfo built from a NullInstrumentId and an empty package list, so enumerating
 * its packages yields nothing.
 */
using System.Collections.Generic;

namespace Garlario.IoTClient.Plugins.ConfigurationManagement.Contracts.Models
{
    public sealed class NullSoftwareInfo : SoftwareInfo
    {
        public NullSoftwareInfo() : base(new NullInstrumentId(), new List<SoftwarePackage>())
        {
        }
    }
}
