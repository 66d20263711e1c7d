/*
 * Get-only result of an upload: a Status plus host, path and file name strings, stored as given
 * with no checks.
 */
namespace Garlario.IoTClient.Core.Contracts.FileUploader;

public class FileUploaderResult
{
    public FileUploaderResult(
        Status status,
        string host,
        string path,
        string filename)
    {
        Status = status;
        Host = host;
        Path = path;
        Filename = filename;
    }

    public string Host { get; }

    public string Path { get; }

    public string Filename { get; }

    public Status Status { get; }
}
