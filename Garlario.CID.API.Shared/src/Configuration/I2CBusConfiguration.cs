using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Garlario.CID.API.Shared.Configuration
{
    /// <summary>
    /// Global I2C Bus configuration for the boot loader and firmware
    /// BatteryMonitor 3.6/ 4.6 *, DPC96X096X *,XPM4X250X * ,BiOXPM1X250X *, MP3 12V *, LD4 4x Dye Laser *
    /// </summary>
    [Serializable]    
    public class I2CBusConfiguration : IMappedConfiguration, IConfiguration
    {
        #region Constructor

        public I2CBusConfiguration()
        {
            Addresses = new List<byte>();
            // Both halves of the bus clock start at 20 in whatever unit the firmware reads these
            // values in. The XML serializer then overwrites them with any stored values.
            ClockHighTime = ClockLowTime = 20;
        }


        public UInt32 ClockHighTime { get; set; }
        public UInt32 ClockLowTime { get; set; }

        public List<byte> Addresses { get; set; }

        #region ICloneable Member

        public object Clone()
        {
            // MemberwiseClone shares CanIdentifier with the original. The Addresses list and
            // IdSuffix get new instances.
            I2CBusConfiguration clone = (I2CBusConfiguration)this.MemberwiseClone();
            if (Addresses != null)
            { clone.Addresses = new List<byte>(Addresses); }
            if (IdSuffix != null)
            { clone.IdSuffix = new AvailableID((string)(IdSuffix)); }

            return clone;
        }

        #endregion  // ICloneable Member
        #endregion  // Constructor IBoardConfiguration Member

        #region IBoardConfiguration Member
        [XmlIgnore]
        public AvailableID CanIdentifier { get; set; }
        public AvailableID IdSuffix { get; set; }
        #endregion  // IBoardConfiguration Member
    }
}
