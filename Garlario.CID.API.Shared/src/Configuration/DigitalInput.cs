/*
 * Describes one digital input pin: its number, name, group, whether the signal is active high or
 * low, and an enabled flag. It also builds the pin's sub-identifier.
 */
namespace Garlario.CID.API.Shared.Configuration
{
    using System;
    using System.ComponentModel;

    [Serializable]
    public class DigitalInput : IGIOConfig
    {
        public DigitalInput()
        { }

        /// <summary>
        /// The name defaults to the literal "Name", and the chained constructor sets the group to
        /// an empty string. Active keeps its enum default.
        /// </summary>
        public DigitalInput(int digitalInputID, bool enabled) 
            : this(digitalInputID, enabled, "Name")
        { }

        public DigitalInput(int digitalInputID, bool enabled, string name, string group = "")
        {
            ID = digitalInputID;
            Enabled = enabled;
            Name = name;
            Group = group;
        }

        [Category("DigitalInput ID")]
        [Description("The digital input id")]
        public int ID { get; set; }

        [Category("DigitalInput ID")]
        [Description("The digital input description")]
        public string Name { get; set; }

        [Category("DigitalInput ID")]
        [Description("The functional group of this digital input")]
        public string Group { get; set; }

        [Category("DigitalOutput ID")]
        [Description("Defines wether the signal is activ high or activ low")]
        public SignalActive Active { get; set; }

        [Category("DigitalInput ID")]
        [Description("Enable this digital input")]
        public bool Enabled { get; set; }

        /// <summary>
        /// For ID 5 the result is "PIN", the key separator and "5", followed by "IN" and then
        /// "DIGITAL", each preceded by the parameter separator.
        /// </summary>
        public AvailableID GetSubId()
        {
            return new AvailableID($"PIN{AvailableID.KeySeparator}{ID}" + AvailableID.ParamSeparator + "IN" + AvailableID.ParamSeparator + "DIGITAL");
        }
    }
}
