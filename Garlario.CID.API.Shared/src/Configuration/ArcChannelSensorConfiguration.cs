/*
 * Holds the calibration values for one channel sensor, stored as XML attributes: two index
 * numbers, separate positive and negative factors, and an offset.
 */
namespace Garlario.CID.API.Shared.Configuration
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    public class ArcChannelSensorConfiguration : ICloneable
    {
        [XmlAttribute]
        public int ReferenceIndex { get; set; }

        [XmlAttribute]
        public int AdjustIndex { get; set; }

        [XmlAttribute]
        public double PositiveFactor { get; set; }

        [XmlAttribute]
        public double NegativeFactor { get; set; }

        [XmlAttribute]
        public double Offset { get; set; }

        /// <summary>
        /// Every member is a value type, so this shallow copy is already independent of the source.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
