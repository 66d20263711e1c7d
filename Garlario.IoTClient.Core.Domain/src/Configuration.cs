using System.ComponentModel.DataAnnotations;

namespace Garlario.IoTClient.Core.Domain;

/// <summary>
/// The IoT client's stored configuration: one row holding alias, registration data, proxy and
/// connection settings.
/// </summary>
public class Configuration
{
    [Key]
    public int Id { get; set; }

    /// <summary>
    /// Reported to the cloud when it changes.
    /// </summary>
    [CloudSync]
    public string? Alias { get; set; }

    public DateTimeOffset? AliasModifiedOn { get; set; }

    public string? Platform { get; set; }

    public string? SerialNumber { get; set; }

    public int InstrumentSize { get; set; }

    [Reconnect]
    public string? ProxyHost { get; set; }

    [Reconnect]
    public string? ProxyPort { get; set; }

    [Reconnect]
    public string? ProxyUsername { get; set; }

    [Reconnect]
    public string? ProxyPassword { get; set; }

    [Reconnect]
    public string? ConnectionString { get; set; }

    [Reconnect]
    public string? CustomCertificatePath { get; set; }

    /// <summary>
    /// The client counts as registered once it holds a connection string.
    /// </summary>
    public bool HasRegistered() => !string.IsNullOrWhiteSpace(ConnectionString);

    /// <summary>
    /// A shallow copy; every member is a value or an immutable string.
    /// </summary>
    public Configuration Clone() => (Configuration)MemberwiseClone();
}
