/*
 * Adds no data of its own and passes the message and inner exception through to
 * FileSystemExceptionBase.
 */
using System;

namespace Garlario.CID.API.Shared.Exceptions
{
    public class CannotFormatFileSystemException : FileSystemExceptionBase
    {
        public CannotFormatFileSystemException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
