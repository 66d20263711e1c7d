/*
 * A cloneable configuration carrying an ID suffix and a CAN identifier.
 */
using System;

namespace Garlario.CID.API.Shared.Configuration
{
    public interface IMappedConfiguration : IConfiguration, ICloneable
    {
        AvailableID IdSuffix { get; set; }
        AvailableID CanIdentifier { get; set; }
    }
}
