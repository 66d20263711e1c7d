/*
 * Moves one local file to the IoT hub's storage in three guarded stages: ask the hub for upload
 * information, write the file to the returned blob URI, then report the outcome back to the hub.
 * Each stage has its own try/catch, and the completion notification built in the first stage is
 * carried through the second, which only changes it on failure. A Failed result carries empty
 * host, container and blob names; an Uploaded one carries the names from the hub's response.
 */
using Azure.Storage.Blobs;
using Microsoft.Azure.Devices.Client.Transport;
using Garlario.IoTClient.Core.Contracts.FileUploader;
using Garlario.IoTClient.Core.IoTHubClient;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoTClient.Core.BlobStorageFileUploader;

/// <summary>
/// Uploads a file to the blob storage linked to the IoT hub: the hub gives the blob address (SAS), the file
/// is written there and the hub is told how the upload ended. Never throws; any failure gives a Failed result.
/// </summary>
public class BlobStorageFileUploader : IFileUploader
{
    private readonly ILoggingChannel _loggingChannel;
    private readonly IIoTHubModule _ioTHubModule;

    public BlobStorageFileUploader(ILoggingChannelFactory loggingChannelFactory, IIoTHubModule ioTHubModule)
    {
        ArgumentNullException.ThrowIfNull(loggingChannelFactory);
        ArgumentNullException.ThrowIfNull(ioTHubModule);
        _loggingChannel = loggingChannelFactory.CreateChannel(typeof(BlobStorageFileUploader));
        _ioTHubModule = ioTHubModule;
    }

    /// <inheritdoc />
    public async Task<FileUploaderResult> UploadFileAsync(string pathOfFileToUpload)
    {
        FileUploadSasUriResponse uploadInformation;
        FileUploadCompletionNotification notification;
        try
        {
            // Only the file name, not its folder, is sent to the hub as the name to upload under.
            uploadInformation = await _ioTHubModule.GetFileUploadInformationAsync(Path.GetFileName(pathOfFileToUpload));
            // The notification starts as a success with 200, so the third stage reports success
            // unless the upload catch below overwrites it.
            notification = new FileUploadCompletionNotification { CorrelationId = uploadInformation.CorrelationId, IsSuccess = true, StatusCode = 200 };
        }
        catch (Exception e)
        {
            _loggingChannel.LogException(() => $"Getting the upload information for {pathOfFileToUpload} failed.", e);
            return new FileUploaderResult(Status.Failed, string.Empty, string.Empty, string.Empty);
        }

        try
        {
            var blobUri = uploadInformation.GetBlobUri();
            // A file URI is handled by copying to its local path; any other URI goes to Azure Blob
            // Storage.
            if (blobUri.IsFile)
            {
                await using var source = File.OpenRead(pathOfFileToUpload);
                await using var target = File.Create(blobUri.LocalPath);
                await source.CopyToAsync(target);
            }
            else
            {
                // The true argument overwrites an existing blob of the same name.
                await new BlobClient(blobUri).UploadAsync(pathOfFileToUpload, true);
            }
        }
        catch (Exception e)
        {
            _loggingChannel.LogException(() => $"Uploading {pathOfFileToUpload} to blob storage failed.", e);
            // The hub is still told about the failed upload, with 500 and the exception message,
            // before Failed is returned.
            notification.IsSuccess = false;
            notification.StatusCode = 500;
            notification.StatusDescription = e.Message;
        }

        try
        {
            await _ioTHubModule.CompleteFileUploadAsync(notification);
        }
        catch (Exception e)
        {
            _loggingChannel.LogException(() => $"Completing the upload of {pathOfFileToUpload} failed.", e);
            return new FileUploaderResult(Status.Failed, string.Empty, string.Empty, string.Empty);
        }

        if (!notification.IsSuccess)
        {
            return new FileUploaderResult(Status.Failed, string.Empty, string.Empty, string.Empty);
        }

        _loggingChannel.Log(() => $"Uploaded {pathOfFileToUpload} as blob {uploadInformation.BlobName} to container {uploadInformation.ContainerName}.", Severity.Information);
        return new FileUploaderResult(Status.Uploaded, uploadInformation.HostName, uploadInformation.ContainerName, uploadInformation.BlobName);
    }
}
