using System;
using System.ComponentModel;

namespace Garlario.CID.API.Shared.Configuration
{
    [Serializable]
    public class PWMOutput : IGIOConfig, ISwitchCounting
    {

        #region Constructors

        /// <summary>
        /// Default Constructor
        /// </summary>
        public PWMOutput()
        {
            // The parameterless constructor is kept for serialization and the property grid. With
            // it, Name and Group are null and every number is zero.
            return;
        }

        /// <summary>
        /// Constructor for use by TeGIODS
        /// </summary>
        /// <param name="pwmOutputID"></param>
        /// <param name="pwmPeriod"></param>
        /// <param name="enabled"></param>
        /// <param name="group"></param>
        public PWMOutput(int pwmOutputID, int pwmPeriod, bool enabled, string group = "")
        {
            ID = pwmOutputID;
            Period = pwmPeriod;
            Enabled = enabled;
            // Every output created this way gets the literal name "Name" until a caller renames
            // it.
            Name = "Name";
            Group = group;
        }

        #endregion

        #region Properties  

        public AvailableID GetSubId()
        {
            // The sub id is built from the pin number, so two outputs sharing an ID produce the
            // same sub id. It ends in "PWM", which separates it from the regulated variant.
            return new AvailableID("PIN" + AvailableID.KeySeparator + ID + AvailableID.ParamSeparator + "OUT" 
                + AvailableID.ParamSeparator + "PWM");
        }

        /// <summary>
        /// Gets or sets ID of pwm output
        /// </summary>
        [Category("PWMOutput ID")]
        [Description("The PWMOutput id")]
        public int ID { get; set; }
        /// <summary>
        /// Gets or sets Name of pwm output
        /// </summary>
        [Category("PWMOutput ID")]
        [Description("The PWMOutput description")]
        public string Name { get; set; }
        /// <summary>
        /// Gets or sets Group of this pwm output
        /// </summary>
        [Category("PWMOutput ID")]
        [Description("The functional group of this PWMOutput")]
        public string Group { get; set; }

        /// <summary>
        /// Gets or sets True if pwm output is enabled otherwise if false
        /// </summary>
        [Category("PWMOutput ID")]
        [Description("Enable this PWMOutput")]
        public bool Enabled { get; set; }

        /// <summary>
        /// Gets or sets Period in 20ns
        /// </summary>
        [Category("PWMOutput ID")]
        [Description("The PWMOutput period in 20ns steps")]
        public int Period { get; set; }
        /// <summary>
        /// Gets or sets DutyCycleLimit [0..Period]
        /// </summary>
        [Category("PWMOutput ID")]
        [Description("The PWMOutput duty cycle limit [0..Period]")]
        public int DutyCycleLimit { get; set; }
        /// <summary>
        /// Gets or sets MaxDutyCycleTimeLimit [1 ... 10.000] in ms
        /// </summary>
        [Category("PWMOutput ID")]
        [Description("Maximum time which the dutyCycle can exceed the DutyCycleLimit [ms]")]
        public int MaxDutyCycleTimeLimit { get; set; }

        /// <summary>
        /// Get or sets if swtich counting should be enabled for this pwm output [0..disabled | 1..enabled]
        /// </summary>        
        [Category("PWMOutput ID")]
        [Description("Enables switch counting on this PWMOutput")]
        public bool SwitchCountingEnabled { get; set; }


        #endregion Properties

        #region ICloneable Member

        public object Clone()
        {
            // A shallow copy is enough because all fields are value types or strings.
            return MemberwiseClone();
        }

        #endregion ICloneable Member
    }
}
