/*
 * Describes one digital output pin: its number, name, group, enabled flag, startup level, active
 * polarity and switch-counting flag, which it exposes through ISwitchCounting. It builds a
 * sub-identifier of the same shape as the inputs, with "OUT" in place of "IN".
 */
namespace Garlario.CID.API.Shared.Configuration
{
    using System;
    using System.ComponentModel;

    [Serializable]
    public class DigitalOutput : IGIOConfig, ISwitchCounting
    {
        public DigitalOutput()
        { }

        /// <summary>
        /// This constructor does not set Active or SwitchCountingEnabled, so they keep their
        /// defaults: the enum's zero value and false.
        /// </summary>
        public DigitalOutput(int digitalOutputID, bool enabled, string name, string group, bool highSignalAtStartup)
        {
            ID = digitalOutputID;
            Enabled = enabled;
            Name = name;
            Group = group;
            HighSignalAtStartup = highSignalAtStartup;
        }

        [Category("DigitalOutput ID")]
        [Description("The digital output id")]
        public int ID { get; set; }

        [Category("DigitalOutput ID")]
        [Description("The digital output description")]
        public string Name { get; set; }

        [Category("DigitalOutput ID")]
        [Description("The functional group of this digital output")]
        public string Group { get; set; }

        [Category("DigitalOutput ID")]
        [Description("Enable this digital output")]
        public bool Enabled { get; set; }

        [Category("DigitalOutput ID")]
        [Description("Default digital output signal after configuring port")]
        public bool HighSignalAtStartup { get; set; }

        [Category("DigitalOutput ID")]
        [Description("Defines wether the signal is activ high or activ low")]
        public SignalActive Active { get; set; }

        [Category("DigitalOutput ID")]
        [Description("Enables switch counting on this digital output")]
        public bool SwitchCountingEnabled { get; set; }

        /// <summary>
        /// For ID 2 the text is "PIN", the key separator, "2", the parameter separator, "OUT", the
        /// parameter separator and "DIGITAL".
        /// </summary>
        public AvailableID GetSubId()
        {
            return new AvailableID($"PIN{AvailableID.KeySeparator}{ID}" + AvailableID.ParamSeparator + "OUT" + AvailableID.ParamSeparator + "DIGITAL");
        }
    }
}
