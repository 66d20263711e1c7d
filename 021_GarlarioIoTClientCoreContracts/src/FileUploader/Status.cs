namespace Garlario.IoTClient.Core.Contracts.FileUploader;

/// <summary>
/// Failed is zero, so a default-initialised Status reads as Failed.
/// </summary>
public enum Status
{
    Failed,
    Success
}
