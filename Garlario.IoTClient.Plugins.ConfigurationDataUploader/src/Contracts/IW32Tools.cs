/*
 * Declares an ini-style string lookup by section, entry, default and file name.
 */
namespace Garlario.IoTClient.Plugins.ConfigurationDataUploader.Contracts;

using System.Diagnostics.CodeAnalysis;

[ExcludeFromCodeCoverage]
public interface IW32Tools
{
    string GetString(string section, string entry, string def, string filename);
}
