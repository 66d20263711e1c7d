/*
 * Contract for uploading a file by its path, returning a FileUploaderResult asynchronously.
 */
namespace Garlario.IoTClient.Core.Contracts.FileUploader;

public interface IFileUploader
{
    Task<FileUploaderResult> UploadFileAsync(string pathOfFileToUpload);
}
