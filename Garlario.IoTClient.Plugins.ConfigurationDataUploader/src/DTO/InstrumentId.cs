namespace Garlario.IoTClient.Plugins.ConfigurationDataUploader.DTO;

using System.Diagnostics.CodeAnalysis;

[ExcludeFromCodeCoverage]
public class InstrumentId
{
    public InstrumentId(string type, string serialNumber, int size)
    {
        Type = type;
        SerialNumber = serialNumber;
        Size = size;
    }

    public string Type { get; }
    public string SerialNumber { get; }
    public int Size { get; }

    /// <summary>
    /// Formats the identifier as Type-SerialNumber.Size, e.g. type A, serial 12, size 3 gives
    ///
    /// </summary>
    public override string ToString()
    {
        return $"{Type}-{SerialNumber}.{Size}";
    }
}
