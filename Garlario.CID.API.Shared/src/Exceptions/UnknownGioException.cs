/*
 * Holds the instrument, module and GIO name of an unrecognised GIO; no message reaches Exception,
 * so callers read these properties.
 */
using System;

namespace Garlario.CID.API.Shared.Exceptions
{
  public class UnknownGioException : Exception
  {
    public UnknownGioException(InstrumentId instrumentId, int moduleId, string gioName)
    {
      this.InstrumentId = instrumentId;
      this.ModuleId = moduleId;
      this.GioName = gioName;
    }

    public InstrumentId InstrumentId { get; }

    public int ModuleId { get; }

    public string GioName { get; }
  }
}
