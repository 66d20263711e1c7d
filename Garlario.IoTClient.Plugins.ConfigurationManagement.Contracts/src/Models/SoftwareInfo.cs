/*
 * Couples an instrument id with a sequence of software packages; both are fixed at construction,
 * and the sequence is stored as given.
 */
using System.Collections.Generic;

namespace Garlario.IoTClient.Plugins.ConfigurationManagement.Contracts.Models
{
    public class SoftwareInfo
    {
        public SoftwareInfo(InstrumentId instrumentId, IEnumerable<SoftwarePackage> softwarePackages)
        {
            InstrumentId = instrumentId;
            SoftwarePackages = softwarePackages;
        }

        public InstrumentId InstrumentId { get; }

        public IEnumerable<SoftwarePackage> SoftwarePackages { get; }

        /// <summary>
        /// Same text as InstrumentId.ToString, rebuilt from its parts on every read.
        /// </summary>
        public string UniqueId => $"{InstrumentId.Type}-{InstrumentId.SerialNumber}.{InstrumentId.Size}";
    }
}
