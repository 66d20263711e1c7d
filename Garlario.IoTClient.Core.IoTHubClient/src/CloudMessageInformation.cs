/*
 * Holds the cloud's maximum message size in kilobytes as a settable property.
 */
namespace Garlario.IoTClient.Core.IoTHubClient;

public class CloudMessageInformation
{
    public int CloudMaxMessageSizeInKb { get; set; }
}
