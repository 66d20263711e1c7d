/*
 * Collects one module's pin settings in five lists: plain PWM outputs, regulated PWM outputs,
 * digital inputs, digital outputs and analog inputs, alongside the id suffix and CAN identifier.
 * Each list setter copies the given sequence into a new list, while each getter returns the stored
 * list, so edits made through a getter change this object. Clone builds new lists for the copy:
 * PWM entries through their own Clone, and the other three kinds rebuilt through constructors.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Garlario.CID.API.Shared.Configuration
{
    [Serializable]
    public class TeGIODeviceConfiguration : IMappedConfiguration, IConfiguration
    {
        #region Constructor

        /// <summary>
        /// All five lists start empty, so the getters and Clone work on a freshly built object.
        /// </summary>
        public TeGIODeviceConfiguration()
        {
            _pwmOutputList = new List<PWMOutput>();
            _pwmOutputRegulatedList = new List<PWMOutputRegulated>();
            _digitalInputList = new List<DigitalInput>();
            _digitalOutputList = new List<DigitalOutput>();
            _analogInputList = new List<AnalogInput>();
        }
        #endregion  // Constructor

        #region IConfiguration Members

        [ReadOnly(true)]
        [Category("Any Category")]
        [Description("The id suffix")]
        public AvailableID IdSuffix { get; set; }

        /// <summary>
        /// Garlario CAN subsystem ID
        /// </summary>
        [XmlIgnore]
        public AvailableID CanIdentifier { get; set; }

        [Category("Module Functions")]
        [Description("The available functions for the module")]
        public List<PWMOutput> PWMOutputs
        {
            get { return _pwmOutputList; }
            // The setter stores a copy, so later changes to the caller's list are not seen here. A
            // null value makes the List constructor throw ArgumentNullException.
            set { _pwmOutputList = new List<PWMOutput>(value); }
        }

        [Category("Module Functions")]
        [Description("The available functions for the module")]
        public List<PWMOutputRegulated> PWMOutputsRegulated
        {
            get { return _pwmOutputRegulatedList; }
            set { _pwmOutputRegulatedList = new List<PWMOutputRegulated>(value); }
        }

        [Category("Module Functions")]
        [Description("The available functions for the module")]
        public List<DigitalInput> DigitalInputs
        {
            get { return _digitalInputList; }
            set { _digitalInputList = new List<DigitalInput>(value); }
        }

        [Category("Module Functions")]
        [Description("The available functions for the module")]
        public List<DigitalOutput> DigitalOutputs
        {
            get { return _digitalOutputList; }
            set { _digitalOutputList = new List<DigitalOutput>(value); }
        }

        [Category("Module Functions")]
        [Description("The available functions for the module")]
        public List<AnalogInput> AnalogInputs
        {
            get { return _analogInputList; }
            set { _analogInputList = new List<AnalogInput>(value); }
        }

        #endregion  // IConfiguration Members

        #region ICloneable Member

        public object Clone()
        {
            // MemberwiseClone copies the IdSuffix and CanIdentifier references, so the clone
            // shares those AvailableID objects with the original.
            TeGIODeviceConfiguration clone = (TeGIODeviceConfiguration)MemberwiseClone();
            clone._pwmOutputList = new List<PWMOutput>(_pwmOutputList.Count);
            // PWMOutput.Clone is a memberwise copy. For example, setting Period on the clone's
            // first output leaves the original's output unchanged.
            _pwmOutputList.ForEach(actual => clone._pwmOutputList.Add(actual.Clone() as PWMOutput));

            clone._pwmOutputRegulatedList = new List<PWMOutputRegulated>(_pwmOutputRegulatedList.Count);
            // PWMOutputRegulated.Clone is also memberwise, so its OutputRange value is copied as
            // it stands rather than rebuilt.
            _pwmOutputRegulatedList.ForEach(actual => clone._pwmOutputRegulatedList.Add(actual.Clone() as PWMOutputRegulated));

            clone._digitalInputList = new List<DigitalInput>(_digitalInputList.Count);
            // Each digital input is rebuilt from ID, Enabled, Name and Group. Only values passed
            // to the constructor here reach the copy.
            _digitalInputList.ForEach(actual => clone._digitalInputList.Add(new DigitalInput(actual.ID, actual.Enabled, actual.Name, actual.Group)));

            clone._digitalOutputList = new List<DigitalOutput>(_digitalOutputList.Count);
            // Digital outputs also carry HighSignalAtStartup into the copy.
            _digitalOutputList.ForEach(actual => clone._digitalOutputList.Add(new DigitalOutput(actual.ID, actual.Enabled, actual.Name, actual.Group, actual.HighSignalAtStartup)));

            clone._analogInputList = new List<AnalogInput>(_analogInputList.Count);
            // Analog inputs are rebuilt from the same four values as digital inputs.
            _analogInputList.ForEach(actual => clone._analogInputList.Add(new AnalogInput(actual.ID, actual.Enabled, actual.Name, actual.Group)));

            return clone;
        }

        #endregion  // ICloneable Member

        #region Fields
        /// <summary>
        /// These fields are read and written only through the properties above and Clone.
        /// </summary>
        private List<PWMOutput> _pwmOutputList;
        private List<PWMOutputRegulated> _pwmOutputRegulatedList;
        private List<DigitalInput> _digitalInputList;
        private List<DigitalOutput> _digitalOutputList;
        private List<AnalogInput> _analogInputList;

        #endregion Fields
    }
}
