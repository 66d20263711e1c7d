/*
 * Pairs an InstrumentId with its packages; UniqueId rebuilds the same Type-SerialNumber.Size text
 * as InstrumentId.ToString, so a null InstrumentId throws when UniqueId is read.
 */
namespace Garlario.IoTClient.Plugins.ConfigurationDataUploader.DTO;

using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

[ExcludeFromCodeCoverage]
public class SoftwareInfo
{
    public SoftwareInfo(InstrumentId instrumentId, IEnumerable<SoftwarePackage> softwarePackages)
    {
        InstrumentId = instrumentId;
        SoftwarePackages = softwarePackages;
    }

    public InstrumentId InstrumentId { get; }
    public IEnumerable<SoftwarePackage> SoftwarePackages { get; }
    public string UniqueId => $"{InstrumentId.Type}-{InstrumentId.SerialNumber}.{InstrumentId.Size}";
}
