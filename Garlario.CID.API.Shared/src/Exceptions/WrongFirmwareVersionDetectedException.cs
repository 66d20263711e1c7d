/*
 * Holds configured against installed firmware version strings, plus the firmware mode, for one
 * module of an instrument. No message is passed to Exception, so Message holds only default text
 * and every detail lives in these read-only properties.
 */
using System;

namespace Garlario.CID.API.Shared.Exceptions
{
  public class WrongFirmwareVersionDetectedException : Exception
  {
    public WrongFirmwareVersionDetectedException(InstrumentId instrumentId, int moduleId, string configuredFirmwareVersion, string installedFirmwareVersion, string firmwareMode)

    {
      this.InstrumentId = instrumentId;
      this.ModuleId = moduleId;
      this.ConfiguredFirmwareVersion = configuredFirmwareVersion;
      this.InstalledFirmwareVersion = installedFirmwareVersion;
      // The firmware mode is stored as given; nothing here checks it against any known values.
      this.FirmwareMode = firmwareMode;
    }

    public InstrumentId InstrumentId { get; }

    public int ModuleId { get; }

    public string ConfiguredFirmwareVersion { get; }

    public string InstalledFirmwareVersion { get; }

    public string FirmwareMode { get; }
  }
}
