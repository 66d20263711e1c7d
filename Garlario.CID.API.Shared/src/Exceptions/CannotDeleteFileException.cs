/*
 * Sealed file-system exception that records the affected file name next to the message and inner
 * exception.
 */
namespace Garlario.CID.API.Shared.Exceptions
{
    public sealed class CannotDeleteFileException : FileSystemExceptionBase
    {
        public CannotDeleteFileException(string message, string fileName, System.Exception innerException)
            : base(message, innerException)
        {
            FileName = fileName;
        }

        public string FileName { get; }
    }
}
