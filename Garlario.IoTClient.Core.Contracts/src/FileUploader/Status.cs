namespace Garlario.IoTClient.Core.Contracts.FileUploader;

/// <summary>
/// Failed is zero, so a default-initialised Status reads as Failed. Uploaded is another name of Success.
/// </summary>
public enum Status
{
    Failed,
    Success,
    Uploaded = Success
}
