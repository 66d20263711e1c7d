namespace Garlario.IoTClient.Core.Domain;

/// <summary>
/// The instrument data a registration is made for.
/// </summary>
public class RegistrationData
{
    public RegistrationData(string platform, string serialNumber, int instrumentSize)
    {
        Platform = platform;
        SerialNumber = serialNumber;
        InstrumentSize = instrumentSize;
    }

    public string Platform { get; }

    public string SerialNumber { get; }

    public int InstrumentSize { get; }
}
