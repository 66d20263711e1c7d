/*
 * Forwards message and inner exception unchanged to FileSystemExceptionBase; it adds no members of
 * its own.
 */
using System;

namespace Garlario.CID.API.Shared.Exceptions
{
  public class FileSystemNotAvailableException : FileSystemExceptionBase
  {
    public FileSystemNotAvailableException(string message, Exception innerException)
      : base(message, innerException)
    {
    }
  }
}
