/*
 * Describes one analog input pin as a settable record whose attributes feed a property grid, and
 * builds the sub-identifier for that pin from its number.
 */
namespace Garlario.CID.API.Shared.Configuration
{
    using System;
    using System.ComponentModel;

    [Serializable]
    public class AnalogInput : IGIOConfig
    {
        public AnalogInput()
        { }

        /// <summary>
        /// Without a name, the input gets the literal name "Name", and the chained constructor sets
        /// the group to an empty string.
        /// </summary>
        public AnalogInput(int analogInputID, bool enabled)
            : this(analogInputID, enabled, "Name")
        { }

        public AnalogInput(int analogInputID, bool enabled, string name, string group = "")
        {
            ID = analogInputID;
            Enabled = enabled;
            Name = name;
            Group = group;
        }

        [Category("AnalogOutput ID")]
        [Description("The analog input id")]
        public int ID { get; set; }

        [Category("AnalogOutput ID")]
        [Description("The analog input description")]
        public string Name { get; set; }

        [Category("AnalogOutput ID")]
        [Description("The functional group of this analog output")]
        public string Group { get; set; }

        [Category("AnalogOutput ID")]
        [Description("Enable this analog input")]
        public bool Enabled { get; set; }

        /// <summary>
        /// For ID 3 the string is "PIN", the key separator, "3", the parameter separator, "IN", the
        /// parameter separator and "ANALOG". The pin number, direction and kind all end up in one
        /// id.
        /// </summary>
        public AvailableID GetSubId()
        {
            return new AvailableID($"PIN{AvailableID.KeySeparator}{ID}" + AvailableID.ParamSeparator + "IN" + AvailableID.ParamSeparator + "ANALOG");
        }
   }
}
