/*
 * Declares one call taking an executable file and ini path, returning text.
 */
namespace Garlario.IoTClient.Plugins.ConfigurationDataUploader.Contracts;

using System.Diagnostics.CodeAnalysis;

[ExcludeFromCodeCoverage]
public interface IModuleIniFiller
{
    string FillModuleIni(string exeFile, string iniPath);
}
