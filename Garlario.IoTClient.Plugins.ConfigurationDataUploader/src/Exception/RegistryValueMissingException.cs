/*
 * Defines a serializable exception type whose three constructors pass their arguments unchanged to
 * System.Exception.
 */
using System;

namespace Garlario.IoTClient.Plugins.ConfigurationDataUploader.Exception;

[Serializable]
public class RegistryValueMissingException : System.Exception
{
    public RegistryValueMissingException()
    {
    }

    public RegistryValueMissingException(string message)
        : base(message)
    {
    }

    public RegistryValueMissingException(string message, System.Exception innerException)
        : base(message, innerException)
    {
    }
}
