/*
 * Four constructor overloads chain to the last one, which alone sets Id and Error. The
 * parameterless and message-only constructors never reach it, so Error stays at its default, the
 * first member UnsupportedCall.
 */
using System;

namespace Garlario.CID.API.Shared.Exceptions
{
  [Serializable]
  public class FirmwareUploadException : Exception
  {
    public FirmwareUploadException()
    {
    }

    public FirmwareUploadException(string message)
      : base(message)
    {
    }

    public FirmwareUploadException(InstrumentId id, FirmwareDownloadError error)
      : this(id, error, (string)null)
    {
    }

    public FirmwareUploadException(InstrumentId id, FirmwareDownloadError error, string message)
      : this(id, error, message, null)
    {
    }

    public FirmwareUploadException(InstrumentId id, FirmwareDownloadError error, Exception innerException)
      : this(id, error, null, innerException)
    {
    }

    public FirmwareUploadException(InstrumentId id, FirmwareDownloadError error, string message, Exception innerException)
      : base(message, innerException)
    {
      this.Id = id;
      this.Error = error;
    }

    public InstrumentId Id { get; }

    public FirmwareDownloadError Error { get; }

    public enum FirmwareDownloadError
    {
      UnsupportedCall,
      FirmwareSource,
      MemoryErase,
      Rewrite,
      JumpToApp,
      StartApp,
      JumpToBoot,
      Jump,
      Start,
      Sequence,
      MulticastChannel,
    }
  }
}
