/*
 * Describes a board's mapped configuration: firmware and bootware version strings, numeric
 * hardware version and part number, plus voltage and function configuration lists.
 */
using System.Collections.Generic;

namespace Garlario.CID.API.Shared.Configuration
{
    public interface IBoardConfiguration : IMappedConfiguration
    {
        string FirmwareVersion        { get; }
        string BootwareVersion        { get; }
        uint   HardwareVersion        { get; }
        uint   PartNumber             { get; }
        List<Voltage> Voltages        { get; }
        List<FunctionConfiguration> FunctionConfiguration { get; }
    }
}
