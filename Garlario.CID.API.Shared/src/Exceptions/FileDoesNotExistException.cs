using System;

namespace Garlario.CID.API.Shared.Exceptions
{
  /// <summary>
  /// If a file does not exist where the file is expected.
  /// </summary>
  public sealed class FileDoesNotExistException : FileSystemExceptionBase
  {
    /// <summary>
    /// If a file does not exist where the file is expected.
    /// </summary>
    /// <param name="message">Optional exception message</param>
    /// <param name="fileName">The name of the file which does not exist.</param>
    /// <param name="innerException">The inner exception which cause this exception to be thrown.</param>
    public FileDoesNotExistException(string message, string fileName, Exception innerException) : base(message, innerException)
    {
      // FileName is kept as given and may be null; it is not checked against the message.
      this.FileName = fileName;
    }

    /// <summary>
    /// The name of the file which does not exist.
    /// </summary>
    public string FileName { get; }
  }
}
