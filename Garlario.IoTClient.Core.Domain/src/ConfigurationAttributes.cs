namespace Garlario.IoTClient.Core.Domain;

/// <summary>
/// Marks a configuration property whose changes are sent to the cloud.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public sealed class CloudSyncAttribute : Attribute
{
}

/// <summary>
/// Marks a configuration property whose changes need a new cloud connection.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public sealed class ReconnectAttribute : Attribute
{
}
