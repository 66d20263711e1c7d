namespace Garlario.IoTClient.Core.Domain;

/// <summary>
/// A property change exchanged with the cloud (e.g. the alias), stamped with its time.
/// </summary>
public class PropertyUpdate
{
    public DateTimeOffset LastUpdatedOn { get; set; }

    public string Type { get; set; } = string.Empty;

    public string Value { get; set; } = string.Empty;
}
