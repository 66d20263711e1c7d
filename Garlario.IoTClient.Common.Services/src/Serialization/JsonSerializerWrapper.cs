using System.Text.Json;

namespace Garlario.IoTClient.Common.Services.Serialization;

/// <summary>
/// Serializes payloads for the cloud as UTF-8 JSON.
/// </summary>
public static class JsonSerializerWrapper
{
    /// <summary>
    /// Serializes the object with its runtime type, so anonymous objects and derived types keep
    /// all their properties.
    /// </summary>
    public static byte[] SerializeToUtf8Bytes(object value) => JsonSerializer.SerializeToUtf8Bytes(value, value?.GetType() ?? typeof(object));
}
