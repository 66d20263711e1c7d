/*
 * Declares a parameterless Send operation, unlike the senders that take a platform.
 */
namespace Garlario.IoTClient.Plugins.ConfigurationDataUploader.Contracts;

using System.Diagnostics.CodeAnalysis;

[ExcludeFromCodeCoverage]
public interface IOperatingSystemDataSender
{
    void Send();
}
