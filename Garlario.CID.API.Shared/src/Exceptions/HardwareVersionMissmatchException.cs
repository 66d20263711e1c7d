/*
 * Records, for one module of an instrument, the version and part number it reported beside the
 * pair held in the board configuration. No message reaches Exception, so these read-only
 * properties carry every detail.
 */
using System;

namespace Garlario.CID.API.Shared.Exceptions
{
  public class HardwareVersionMissmatchException : Exception
  {
    public HardwareVersionMissmatchException(InstrumentId instrumentId, int moduleId, uint version, uint partNumber, uint boardConfigurationHardwareVersion, uint boardConfigurationPartNumber)

    {
      this.InstrumentId = instrumentId;
      this.ModuleId = moduleId;
      this.Version = version;
      this.PartNumber = partNumber;
      // Version and PartNumber hold the reported pair, while the BoardConfiguration properties
      // hold the expected pair.
      this.BoardConfigurationHardwareVersion = boardConfigurationHardwareVersion;
      this.BoardConfigurationPartNumber = boardConfigurationPartNumber;
    }

    public InstrumentId InstrumentId { get; }

    public int ModuleId { get; }

    public uint Version { get; }

    public uint PartNumber { get; }

    public uint BoardConfigurationHardwareVersion { get; }

    public uint BoardConfigurationPartNumber { get; }
  }
}
