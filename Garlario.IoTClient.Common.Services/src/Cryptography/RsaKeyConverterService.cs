namespace Garlario.IoTClient.Common.Services.Cryptography;

/// <summary>
/// Registered by the host (ServiceRegistry); no caller uses members of it yet.
/// </summary>
public interface IRsaKeyConverterService
{
}

/// <inheritdoc />
public class RsaKeyConverterService : IRsaKeyConverterService
{
}
