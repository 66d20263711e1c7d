/*
 * Reports a port failure either by message or by an ErrorCode; only the two ErrorCode constructors
 * set PortError, so every other constructor leaves it at None.
 */
using System;

namespace Garlario.CID.API.Shared.Exceptions
{
  public class PortException : Exception
  {
    public PortException()
    {
    }

    public PortException(string message)
      : base(message)
    {
    }

    /// <summary>
    /// With no message passed, Message falls back to the framework's default text.
    /// </summary>
    public PortException(ErrorCode portError)
    {
      this.PortError = portError;
    }

    public PortException(string message, Exception innerException)
      : base(message, innerException)
    {
    }

    public PortException(ErrorCode portError, Exception innerException)
      : base(string.Empty, innerException)
    {
      this.PortError = portError;
    }

    public PortException.ErrorCode PortError { get; }

    public enum ErrorCode
    {
      None,
      AccessDenied,
      PortIsClosed,
      WriteError,
      ReadError,
      TimeoutOccured,
      AlreadyOpen,
      SettingsNotApplied,
      NotOpened,
      OpenFailed,
      PortNotOpen,
      InvalidArguments,
      IoError,
      PortIsClosedNoExceptionForIcp,
    }
  }
}
