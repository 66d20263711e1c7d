/*
 * Holds timing and PWM settings for driving a valve, each written as an XML attribute. The
 * defaults are a 2 ms boost at 100 percent, a 3 ms pre-close and a 40 percent hold.
 */
namespace Garlario.CID.API.Shared.Configuration
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    public class ArcValveConfiguration : ICloneable
    {
        public ArcValveConfiguration()
        {
            BoostTimeMs = 2d;
            PreCloseTimeMs = 3d;
            BoostPwmPercent = 100;
            HoldPwmPercent = 40;
        }

        [XmlAttribute]
        public double BoostTimeMs { get; set; }

        [XmlAttribute]
        public double PreCloseTimeMs { get; set; }

        [XmlAttribute]
        public int BoostPwmPercent { get; set; }

        [XmlAttribute]
        public int HoldPwmPercent { get; set; }

        /// <summary>
        /// Every member is a value type, so the shallow copy is a full copy.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
