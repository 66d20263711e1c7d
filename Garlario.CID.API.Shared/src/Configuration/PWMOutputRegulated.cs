using System;
using System.ComponentModel;


namespace Garlario.CID.API.Shared.Configuration
{
    [Serializable]
    public class PWMOutputRegulated : IGIOConfig, ISwitchCounting
    {

        #region Constructors

        /// <summary>
        /// Default Constructor
        /// </summary>
        public PWMOutputRegulated()
        {
            // After this constructor, every number is zero and OutputRange is null.
            return;
        }

        /// <summary>
        /// Constructor for use by TeGIODS
        /// </summary>
        /// <param name="pwmOutputID"></param>
        /// <param name="pwmPeriod"></param>
        /// <param name="enabled"></param>
        /// <param name="group"></param>
        public PWMOutputRegulated(int pwmOutputID, int pwmPeriod, bool enabled, string group = "")
        {
            ID = pwmOutputID;
            Period = pwmPeriod;
            Enabled = enabled;
            // As with PWMOutput, the default name is the literal "Name".
            Name = "Name";
            Group = group;
        }

        #endregion

        #region Properties

        public AvailableID GetSubId()
        {
            // This sub id ends in "PWMREGULATED", so a regulated and a plain output with the same
            // pin id still get different sub ids.
            return new AvailableID("PIN" + AvailableID.KeySeparator + ID + AvailableID.ParamSeparator + "OUT" 
                + AvailableID.ParamSeparator + "PWMREGULATED");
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
        /// Get or sets if swtich counting should be enabled for this pwm output [0..disabled | 1..enabled], is used for regulated and not regulated
        /// </summary>
        [Category("PWMOutput ID")]
        [Description("Enables switch counting on this PWMOutput")]
        public bool SwitchCountingEnabled { get; set; }


        /// <summary>
        /// Gets or sets the selected analog input for regulation, e.g. TeBAS Tube; Line as hexa value(0x81); 
        /// value range [9,10,11,12,81,82,85,87,90,91,92,93,A3,A4,A8,C0,C1,C2,C3,C4,F0,F1]
        /// </summary>
        [Category("Analog Input")]
        [Description("Analog Input for regulation")]
        public int AnalogInput { get; set; }

        /// <summary>
        /// Gets or sets Period in 20ns
        /// </summary>
        [Category("PWMOutput ID")]
        [Description("The PWMOutput period in 20ns steps")]
        public int Period { get; set; }
        /// <summary>
        /// Gets or sets CurrentLimit [0..4095]
        /// </summary>
        [Category("PWMOutput ID")]
        [Description("The PWMOutput current limit [0..4095]")]
        public int CurrentLimit { get; set; }
        /// <summary>
        /// Gets or sets MaxCurrentTimeLimit [1 ... 10.000] in ms
        /// </summary>
        [Category("PWMOutput ID")]
        [Description("Maximum time which the current can exceed the CurrentLimit")]
        public int MaxCurrentTimeLimit { get; set; }

        /// <summary>
        /// Gets or sets the MaxCurrent for the Regulation. The value (100%) used by the regulation
        /// </summary>
        [Category("Maximum current")]
        [Description("Maximum current for regulation 100%")]
        public int MaxCurrent { get; set; }

        #region optional regulated parameters

        /// <summary>
        /// Gets or sets the Proportional gain value used by the regulation
        /// </summary>
        [Category("Parameter")]
        [Description("The proportional gain")]
        public double Kp { get; set; }

        /// <summary>
        /// Gets or sets the Minimum and Maximum limits of the PidOutput values used by the regulation
        /// </summary>
        [Category("Parameter")]
        [Description("The range of output")]
        public Range<double> OutputRange { get; set; }

        /// <summary>
        /// Gets or sets the Integral gain value used by the regulation
        /// </summary>
        [Category("Parameter")]
        [Description("The integral gain")]
        public double Ki { get; set; }

        /// <summary>
        /// Gets or sets the Derivative gain value used by the regulation
        /// </summary>
        [Category("Parameter")]
        [Description("The derivative gain")]
        public double Kd { get; set; }

        #endregion optional regulated parameters

        #endregion Properties

        #region ICloneable Member

        public object Clone()
        {
            // OutputRange is a reference, so the clone shares the same Range instance with the
            // original. Changing its bounds through either object affects both.
            return MemberwiseClone();
        }

        #endregion ICloneable Member
    }
}
