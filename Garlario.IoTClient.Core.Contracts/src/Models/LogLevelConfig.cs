/*
 * Settable holder for a log level name, which may be null.
 */
namespace Garlario.IoTClient.Core.Contracts.Models;

public class LogLevelConfig
{
    public string? LogLevel { get; set; }
}
