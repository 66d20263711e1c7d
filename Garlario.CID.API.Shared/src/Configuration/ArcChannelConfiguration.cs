/*
 * Holds one valve-controller channel: its index, its valve timing settings and two sensor
 * calibrations. Its clone gives the copy its own sensor objects.
 */
namespace Garlario.CID.API.Shared.Configuration
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    public class ArcChannelConfiguration: ICloneable
    {
        [XmlAttribute]
        public int ChannelIndex { get; set; }

        /// <summary>
        /// These are fixed valve numbers per channel. XmlIgnore keeps them out of the saved file,
        /// so every instance reads 1, 2 and 3.
        /// </summary>
        [XmlIgnore]
        public readonly int AspirateValveIndex = 1;

        [XmlIgnore]
        public readonly int DispenseValveIndex = 2;

        [XmlIgnore]
        public readonly int VentilateValveIndex = 3;

        public ArcValveConfiguration ValveConfiguration { get; set; }

        public ArcChannelSensorConfiguration TipSensor { get; set; }

        public ArcChannelSensorConfiguration FlowSensor { get; set; }

        public object Clone()
        {
            // Only the two sensors are copied deep, and ValveConfiguration stays the same object
            // in both. Both sensors must be set before cloning, because each is cloned through its
            // reference.
            var clone = (ArcChannelConfiguration)MemberwiseClone();
            clone.TipSensor = (ArcChannelSensorConfiguration)clone.TipSensor.Clone();
            clone.FlowSensor = (ArcChannelSensorConfiguration)clone.FlowSensor.Clone();
            return clone;
        }
    }
}
