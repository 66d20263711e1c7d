/*
 * Holds a pin type mismatch for one pin of a module, reported against configured, as read-only
 * strings. No message is passed to Exception, so callers read these properties for the details.
 */
using System;

namespace Garlario.CID.API.Shared.Exceptions
{
  public class IoControlConfigurationException : Exception
  {
    public IoControlConfigurationException(int pinId, InstrumentId instrumentId, int moduleId, string reportedPinType, string configuredPinType)

    {
      // Note that pinId comes first here, unlike the instrument-first order of the sibling
      // exceptions.
      this.PinId = pinId;
      this.InstrumentId = instrumentId;
      this.ModuleId = moduleId;
      this.ReportedPinType = reportedPinType;
      this.ConfiguredPinType = configuredPinType;
    }

    public int PinId { get; }

    public InstrumentId InstrumentId { get; }

    public int ModuleId { get; }

    public string ReportedPinType { get; }

    public string ConfiguredPinType { get; }
  }
}
