/*
 * Three platform kinds with fixed numeric values 0, 1 and 2.
 */
namespace Garlario.IoTClient.Plugins.ConfigurationDataUploader;

using System.Diagnostics.CodeAnalysis;

[ExcludeFromCodeCoverage]
public enum PlatformTypes
{
    Fluent = 0,
    Veya = 1,
    Other = 2
}
