/*
 * Records the old and new file names alongside the message and inner exception that are handed to
 * FileSystemExceptionBase.
 */
namespace Garlario.CID.API.Shared.Exceptions
{
    public class CannotRenameFileException : FileSystemExceptionBase
    {
        public CannotRenameFileException(string message, string oldFileName, string newFileName,
            System.Exception innerException)
            : base(message, innerException)
        {
            OldFileName = oldFileName;
            NewFileName = newFileName;
        }

        public string OldFileName { get; }
        public string NewFileName { get; }
    }
}
