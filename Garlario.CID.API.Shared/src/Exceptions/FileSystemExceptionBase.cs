using System;

namespace Garlario.CID.API.Shared.Exceptions
{
  /// <summary>
  /// Base class for thrown exceptions, caused by an IO error.
  /// </summary>
  public class FileSystemExceptionBase : Exception
  {
    /// <summary>
    /// Base class for thrown exceptions, caused by an IO error.
    /// </summary>
    /// <param name="message">The message of this exception.</param>
    /// <param name="innerException">The inner exception, which caused this exception.</param>
    protected FileSystemExceptionBase(string message, Exception innerException)
      : base(message, innerException)
    {
    }
  }
}
