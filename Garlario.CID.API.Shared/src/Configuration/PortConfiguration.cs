/*
 * Holds one port's settings for XML serialization: id, type and name as attributes, a list of
 * creation values, a list of named parameters and an optional offset/factor scaling. The two
 * nested classes carry the parameters and the scaling, and the port looks parameters up by id or
 * by name. Clone copies the creation values and clones each parameter and the scaling, so the copy
 * can be edited without touching the original. ToString flattens all of it into one bracketed
 * line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;


namespace Garlario.CID.API.Shared.Configuration
{

    [Serializable]
    public class PortConfiguration : ICloneable
    {
        #region Constructors
        /// <summary>
        /// The creation values are copied into a new list, so later changes to the caller's list do
        /// not show here; a null createParameters makes the List constructor throw.
        /// </summary>
        public PortConfiguration(int portId, string portName, string portTypeId, IReadOnlyList<double> createParameters)
        {
            PortId = portId;
            PortName = portName;
            PortTypeId = portTypeId;
            CreateParameters = new List<double>(createParameters);
            PortParameters = new List<PortParameter>();
            // A null PortScaling means this port has no scaling.
            PortScaling = null;
        }

        /// <summary>
        /// This constructor leaves CreateParameters and PortParameters null. Both must be set
        /// before GetPortParameter, Clone or ToString is called, because each of them reads those
        /// lists.
        /// </summary>
        public PortConfiguration()
        {
        }
        #endregion

        #region Members
        [XmlAttribute("Id")] public int PortId { get; set; }

        [XmlAttribute("Type")] public string PortTypeId { get; set; }

        [XmlAttribute()] public string PortName { get; set; }


        /// <summary>
        /// With IsNullable set, XmlSerializer writes a null scaling as an element marked xsi:nil
        /// instead of leaving the element out.
        /// </summary>
        [XmlElement(ElementName = "PortScaling", Type = typeof(PortScalingConfiguration), IsNullable = true)]
        public PortScalingConfiguration PortScaling { get; set; }


        #region List of port parameters

        public List<double> CreateParameters { get; set; }

        [XmlArray]
        public List<PortParameter> PortParameters { get; set; }
        #endregion List of port parameters
        #endregion

        #region Methods

        #region Port Parameter access
        public PortParameter GetPortParameter(int parameterId)
        {
            // List.Find returns the first match, or null when no parameter has that id. Duplicate
            // ids are not rejected, so a later entry with the same id is never found.
            return PortParameters.Find(p => p.ParameterId == parameterId);
        }

        public PortParameter GetPortParameter(string parameterName)
        {
            // String == compares ordinally and case-sensitively, so "Gain" does not find "gain".
            return PortParameters.Find(p => p.Name == parameterName);
        }

        #endregion

        #region ICloneable member functions

        public object Clone()
        {
            // The null-conditional call keeps a null scaling null in the copy. If a port has two
            // parameters, its clone gets two new PortParameter objects, so changing a Value on the
            // clone leaves the original unchanged.
            return new PortConfiguration(PortId, PortName, PortTypeId, CreateParameters.ToArray())
            {
                PortParameters = PortParameters.Select(x => (PortParameter)x.Clone()).ToList(),
                PortScaling = (PortScalingConfiguration)PortScaling?.Clone()
            };
        }

        #endregion ICloneable member functions

        #region ToString Member

        public override string ToString()
        {
            // For example, name "P", id 7, type "T", creation values {1, 2}, no parameters and
            // null scaling give "[PortName [P] Port[007]: T, [1, 2], [],  []]". The null scaling
            // formats as empty text.
            return string.Format("[PortName [{0}] Port[{1:000}]: {2},", PortName, PortId, PortTypeId) +
                   string.Format(" [{0}],", string.Join(", ", CreateParameters)) +
                   string.Format(" [{0}], ", string.Join(", ", PortParameters)) +
                   string.Format(" [{0}]]", PortScaling);
        }

        #endregion ToString Member
        #endregion

        #region Nested Classes

        #region PortParameter class
        [Serializable]
        public class PortParameter : ICloneable
        {
            #region Constructors

            public PortParameter(int parameterId, string name, double value)
            {
                ParameterId = parameterId;
                Name = name;
                Value = value;
            }

            private PortParameter()
            {
            }

            #endregion
            #region Members

            [XmlAttribute("Id")] public int ParameterId { get; set; }

            [XmlAttribute] public string Name { get; set; }

            [XmlAttribute] public double Value { get; set; }

            #endregion
            #region Methods

            #region Equality & cloning

            public object Clone()
            {
                // A memberwise copy is fully independent here because the only members are an int,
                // a double and a string.
                return MemberwiseClone();
            }
            #endregion

            #region ToString member

            public override string ToString()
            {
                // For example, id 3, name "Gain" and value 1.5 give "[003: Gain = 1.5000]". The
                // decimal separator follows the current culture.
                return string.Format("[{0:000}: {1} = {2:F4}]", ParameterId, Name, Value);
            }

            #endregion

            #endregion

        }
        #endregion

        [Serializable]
        public class PortScalingConfiguration : ICloneable
        {
            public PortScalingConfiguration(double offset, double factor)
            {
                Offset = offset;
                Factor = factor;
            }

            #region Constructors

            public PortScalingConfiguration()
            {
            }

            #endregion

            #region Properties

            public double Offset { get; set; }
            public double Factor { get; set; }
            #endregion

            public override string ToString()
            {
                return string.Format("PortScaling Offset={0}, Factor={1}", Offset, Factor);
            }

            /// <summary>
            /// Implements the interface Clone <see cref="ICloneable" />.
            /// </summary>
            /// <returns> A clone of the object.</returns>
            public object Clone()
            {
                // Offset and Factor are both doubles, so the memberwise copy shares nothing with
                // the original.
                return MemberwiseClone();
            }
        }
        #endregion
    }
}
