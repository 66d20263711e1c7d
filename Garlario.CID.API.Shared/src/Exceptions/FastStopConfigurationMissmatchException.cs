/*
 * Carries a fast-stop mismatch for one module of an instrument as read-only properties, setting
 * each from its matching constructor argument. Nothing is passed to Exception, so Message holds
 * only the framework's default text, and callers must read these properties for details.
 */
using System;

namespace Garlario.CID.API.Shared.Exceptions
{
  public class FastStopConfigurationMissmatchException : Exception
  {
    public FastStopConfigurationMissmatchException(InstrumentId instrumentId, int moduleId, 
      byte configuredFastStopEventNumber, uint reportedFastStopEventNumber, TimeSpan configuredFastStopTime, TimeSpan reportedFastStopTime)

    {
      this.InstrumentId = instrumentId;
      this.ModuleId = moduleId;
      this.ConfiguredFastStopEventNumber = configuredFastStopEventNumber;
      // The reported event number is a uint while the configured one is a byte, so any comparison
      // widens the byte first.
      this.ReportedFastStopEventNumber = reportedFastStopEventNumber;
      this.ConfiguredFastStopTime = configuredFastStopTime;
      this.ReportedFastStopTime = reportedFastStopTime;
    }

    public InstrumentId InstrumentId { get; }

    public int ModuleId { get; }

    public byte ConfiguredFastStopEventNumber { get; }

    public uint ReportedFastStopEventNumber { get; }

    public TimeSpan ConfiguredFastStopTime { get; }

    public TimeSpan ReportedFastStopTime { get; }
  }
}
