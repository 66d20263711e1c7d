/*
 * Body of a successful registration reply, read only for its connection string.
 */
namespace Garlario.IoTClient.Core.Configuration.Services;

public class InstrumentRegistrationResponse
{
    public string ConnectionString { get; set; }
}
