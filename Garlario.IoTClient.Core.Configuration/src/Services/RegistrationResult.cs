/*
 * Outcome of a registration attempt: a success flag and an error text, which is empty on success.
 */
namespace Garlario.IoTClient.Core.Configuration.Services;

public class RegistrationResult
{
    public RegistrationResult(bool hasRegistered, string error)
    {
        HasRegistered = hasRegistered;
        Error = error;
    }

    public bool HasRegistered { get; }

    public string Error { get; set; }
}
