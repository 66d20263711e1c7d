using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Garlario.CID.API.Shared.Configuration
{

    /// <summary>
    /// Representation of the configuration of a module.
    /// </summary>
    [Serializable]
    public class TeMotionDriveConfiguration : IMappedConfiguration, ICloneable
    {
        /// <summary>
        /// Possible motor types.
        /// </summary>
        public enum Motortype
        {
            /// <summary>
            /// Brushed DC motor.
            /// </summary>
            DC,

            /// <summary>
            /// Field oriented controlled motor.
            /// </summary>
            FOC,

            /// <summary>
            /// Brushed DC bridged motor.
            /// </summary>
            DCBridged,

            /// <summary>
            /// Brushless DC motor.
            /// </summary>
            DCBrushless
        }

        /// <summary>
        /// All reference-type fields are assigned in the constructor except _correctionValues,
        /// which is created lazily from PolePairs, and _reducedMovementData, which is null by
        /// default. Clone must cover every field listed here to keep copies independent.
        /// </summary>
        private List<Encoder> _encoderList;
        private List<Controller> _controllerList;
        private List<Charge> _chargeDefinitionList;
        private ReducedMovementData _reducedMovementData;
        private CurrentLimit _currentLimit;
        private GravityCompensation _gravityCompensation;
        private MotorInitialization _motorInitialization;
        private AxisInitialization _axisInitialization;
        private FeedForward _feedForward;
        private uint[] _correctionValues;
        private ulong _distanceServiceLimit;
        private uint _cyclesServiceLimit;
        private List<ConstantForceMoveParameterSet> _constantForceMoveParameterSets;

        /// <summary>
        /// Initializes a new instance of the <see cref="TeMotionDriveConfiguration"/> class.
        /// </summary>
        public TeMotionDriveConfiguration()
        {
            // Every collection and sub-object starts non-null so callers can add to it straight
            // away. Deserialization or the setters may still replace any of them with null, which
            // is why Clone null-checks each one.
            this.ControllerConfigurations = new List<ControllerConfiguration>();
            _encoderList = new List<Encoder>();
            _controllerList = new List<Controller>();
            this.SecurityDistance = new Range<double>();
            _currentLimit = new CurrentLimit();
            _gravityCompensation = new GravityCompensation();
            _motorInitialization = new MotorInitialization();
            this.EncoderCalibration = new EncoderCalibration();
            // Assigned through the property, which writes _axisInitialization.
            this.AxisInitialization = new AxisInitialization();
            _constantForceMoveParameterSets = new List<ConstantForceMoveParameterSet>();
            _feedForward = new FeedForward();
            _chargeDefinitionList = new List<Charge>();
            // Null means "no reduced movement limits", and Clone keeps that null rather than
            // creating an empty object.
            _reducedMovementData = null;
            // Cpad is a percentage (see its remarks). 20 means strong surge damping with a longer
            // execution time. Dmax defaults to 1 mm.
            this.Cpad = 20d;
            this.Dmax = 1d;
            // Zero is the default for both service limits. The meaning of zero is left to the
            // consumer.
            _distanceServiceLimit = 0;
            _cyclesServiceLimit = 0;
        }

        /// <summary>
        /// Copy the actual instance to clone of itself.
        /// </summary>
        /// <returns>Object of cloned element.</returns>
        public object Clone()
        {
            // MemberwiseClone copies value-type and string members, and every reference field
            // still points at the original objects. Each block below replaces one shared reference
            // with a new copy. Any reference field not replaced (MonitorEncoderError, IdSuffix,
            // CanIdentifier) stays shared between the original and the clone.
            TeMotionDriveConfiguration clone = (TeMotionDriveConfiguration)this.MemberwiseClone();

            if (_reducedMovementData != null)
            {
                // Rebuilt through the constructor, so the setters apply their clamping again.
                // Values that were already clamped stay the same.
                clone._reducedMovementData = new ReducedMovementData(
                  _reducedMovementData.MaxSpeed,
                  _reducedMovementData.MaxAcceleration,
                  _reducedMovementData.MaxForceFactor,
                  _reducedMovementData.AllowDropSpeed,
                  _reducedMovementData.AllowDropAcceleration,
                  _reducedMovementData.AllowDropForce);
            }

            if (_encoderList != null)
            {
                // Only the list is new. The Encoder elements are the same objects as in the
                // original, so editing an element shows through both instances, while adding or
                // removing elements does not.
                clone._encoderList = new List<Encoder>(_encoderList);
            }

            if (_controllerList != null)
            {
                // As with the encoders, the Controller elements stay shared and only list
                // membership is independent.
                clone._controllerList = new List<Controller>(_controllerList);
            }

            if (_chargeDefinitionList != null)
            {
                // The capacity is preset to the source count. Each Charge is rebuilt by hand so
                // its three ranges are copied rather than shared.
                clone._chargeDefinitionList = new List<Charge>(_chargeDefinitionList.Count);
                _chargeDefinitionList.ForEach(charge =>
                {
                    // Only the Condition and the three ranges are carried over, so any other state
                    // on Charge is not copied. A null range in the source relies on the Range copy
                    // constructor's handling of null.
                    Charge chargeCopy = new Charge(charge.Condition);
                    chargeCopy.AccelerationRange = new Range<double>(charge.AccelerationRange);
                    chargeCopy.SpeedRange = new Range<double>(charge.SpeedRange);
                    chargeCopy.DecelerationRange = new Range<double>(charge.DecelerationRange);
                    clone._chargeDefinitionList.Add(chargeCopy);
                });
            }

            if (_currentLimit != null)
            {
                clone._currentLimit = new CurrentLimit(_currentLimit);
            }

            if (_gravityCompensation != null)
            {
                clone._gravityCompensation = new GravityCompensation(_gravityCompensation);
            }

            if (_motorInitialization != null)
            {
                clone._motorInitialization = new MotorInitialization(_motorInitialization);
            }

            if (_axisInitialization != null)
            {
                clone._axisInitialization = new AxisInitialization(_axisInitialization);
            }

            if (_feedForward != null)
            {
                clone._feedForward = new FeedForward(_feedForward);
            }

            if (_correctionValues != null)
            {
                // uint is a value type, so copying the array gives a fully independent copy. An
                // array of length 0 is copied as an empty array.
                clone._correctionValues = new uint[_correctionValues.Length];
                _correctionValues.CopyTo(clone._correctionValues, 0);
            }

            // Checked through the property because MoveableRange has no backing field. The
            // constructor never sets it, so it is often null and stays null in the clone.
            if (this.MoveableRange != null)
            {
                clone.MoveableRange = new Range<double>(this.MoveableRange);
            }

            if (this.SecurityDistance != null)
            {
                clone.SecurityDistance = new Range<double>(this.SecurityDistance);
            }

            if (this.EncoderCalibration != null)
            {
                clone.EncoderCalibration = new EncoderCalibration
                {
                    Speed = this.EncoderCalibration.Speed,
                    Current = this.EncoderCalibration.Current,
                    ReducedCurrent = this.EncoderCalibration.ReducedCurrent,
                    EncoderOffset = this.EncoderCalibration.EncoderOffset,
                    HoldInitTime = this.EncoderCalibration.HoldInitTime,
                    Direction = this.EncoderCalibration.Direction
                };
            }

            if (this.ControllerConfigurations != null)
            {
                // As with the other lists, the elements stay shared.
                clone.ControllerConfigurations = new List<ControllerConfiguration>(this.ControllerConfigurations);
            }

            if (_constantForceMoveParameterSets != null)
            {
                // The null check reads the field and the copy reads the property, which return the
                // same object. The element sets themselves stay shared.
                clone.ConstantForceMoveParameterSets = new List<ConstantForceMoveParameterSet>(this.ConstantForceMoveParameterSets);
            }

            return clone;
        }

        /// <summary>
        /// Gets or sets the version string of the configuration parameters.
        /// </summary>
        [XmlAttribute]
        public string ParameterVersion { get; set; }

        /// <summary>
        /// Gets or sets the id suffix.
        /// </summary>
        [ReadOnly(true)]
        [Category("Any Category")]
        [Description("The mapped id suffix")]
        public AvailableID IdSuffix { get; set; }

        /// <summary>
        /// Gets or sets the CAN identifier currently mapped to that instance.
        /// </summary>
        [XmlIgnore]
        public AvailableID CanIdentifier { get; set; }

        #region MotorType, InternalID and HW Addresses

        /// <summary>
        /// Gets or sets the motor type.
        /// </summary>
        [Category("Motor Type")]
        [Description("The motor type")]
        public Motortype MotorType { get; set; }

        /// <summary>
        /// Converts a Motortype to the corresponding motortype parameter for set SNM command of firmware.
        /// </summary>
        /// <param name="type">The motortype to convert.</param>
        /// <returns>A firmware compatible representation of the motortype.</returns>
        public static string ConvertMotorTypeToFirmwareParameter(Motortype type)
        {
            // Produces the firmware token for SNM. The tokens must stay in step with
            // ConvertFirmwareResponseToMotortype so that a value survives a set/get round trip.
            // For example, DCBrushless is sent as "BLDC".
            switch (type)
            {
                case Motortype.DC:
                    return "DC";
                case Motortype.DCBridged:
                    return "DCBridged";
                case Motortype.DCBrushless:
                    return "BLDC";
                case Motortype.FOC:
                    return "FOC";
                default:
                    // Reached only by an integer cast to Motortype that is not one of the four
                    // defined members.
                    throw new ArgumentException("Invalid parameter value for motortype: " + type);
            }
        }

        /// <summary>
        /// Converts a response of get SNM command of firmware to corresponding Motortype.
        /// </summary>
        /// <param name="response">The firmware response.</param>
        /// <returns>A motortype corresponding to the firmware response.</returns>
        public static Motortype ConvertFirmwareResponseToMotortype(string response)
        {
            // Matching is case-insensitive, so "bldc" and "BLDC" both map to DCBrushless. A null
            // response throws NullReferenceException before the switch, not ArgumentException.
            // Surrounding whitespace is not trimmed and therefore fails to match.
            switch (response.ToUpperInvariant())
            {
                case "DC":
                    return Motortype.DC;
                case "DCBRIDGED":
                    return Motortype.DCBridged;
                case "BLDC":
                    return Motortype.DCBrushless;
                case "FOC":
                    return Motortype.FOC;
                default:
                    throw new ArgumentException("Invalid firmware response for motortype: " + response);
            }
        }

        /// <summary>
        /// Gets or sets the number of polepairs.
        /// </summary>
        [Category("Motor Type")]
        [Description("The number of pole pairs")]
        public int? PolePairs { get; set; }

        /// <summary>
        /// Gets or sets the motor initialization.
        /// </summary>
        [Category("Motor Type")]
        [Description("The parameters for the motor initialization (SEI)")]
        public MotorInitialization MotorInitialization
        {
            get
            {
                return _motorInitialization;
            }
            set
            {
                _motorInitialization = value;
            }
        }

        /// <summary>
        /// Gets or sets the encoder calibration.
        /// </summary>
        [Category("Motor Type")]
        [Description("The parameters for the encoder calibration (SIA)")]
        public EncoderCalibration EncoderCalibration { get; set; }
        #endregion

        #region Encoders
        /// <summary>
        /// Gets or sets a value indicating whether the encoder error should be monitored or not.
        /// </summary>
        [Category("Motor Type")]
        [Description("Enables or disables the monitoring of the encoder error signal (CEE)")]
        public EncoderErrorMonitoring MonitorEncoderError { get; set; }

        /// <summary>
        /// Gets or sets the position gain.
        /// </summary>
        [Category("Motor Type")]
        [Description("The parameter for the positon gain (CPG)")]
        public int PositionGain { get; set; }

        /// <summary>
        /// Gets or sets the encoders.
        /// </summary>
        [Category("Encoders")]
        [Description("The list of available encoders")]
        public List<Encoder> Encoders
        {
            get
            {
                return _encoderList;
            }
            set
            {
                _encoderList = value;
            }
        }

        #endregion


        #region Controllers

        /// <summary>
        /// Gets or sets the controllers.
        /// </summary>
        [Category("Controllers")]
        [Description("The controller list")]
        public List<Controller> Controllers
        {
            get
            {
                return _controllerList;
            }
            set
            {
                _controllerList = value;
            }
        }

        /// <summary>
        /// Gets or sets the feed forward parameters.
        /// </summary>
        [Category("PID Controller")]
        [Description("The feed forward parameters")]
        public FeedForward FeedForward
        {
            get
            {
                return _feedForward;
            }
            set
            {
                _feedForward = value;
            }
        }

        /// <summary>
        /// Gets or sets the controller Configuration changing time.
        /// </summary>
        [Category("PID Controller")]
        [Description("The time after which the hold controller configuration is used")]
        public int PidConfigurationSwitchDelay { get; set; }

        /// <summary>
        /// Gets or sets the controller configurations.
        /// </summary>
        [Category("PID Controller")]
        [Description("The time after which the hold controller configuration is used")]
        public List<ControllerConfiguration> ControllerConfigurations { get; set; }

        #endregion

        #region Units and Ranges

        // Angular resolution in: increments / °
        /// <summary>
        /// Gets or sets the resolution.
        /// </summary>
        [Category("Motor Properties")]
        [Description("The resolution [increments / mm] [increments / °]")]
        public double Resolution { get; set; }

        /// <summary>
        /// Gets or sets the charges.
        /// </summary>
        [Category("Motor Properties")]
        [Description("The speed, acceleration and deceleration values for the different charges")]
        public List<Charge> ChargeDefinitions
        {
            get
            {
                return _chargeDefinitionList;
            }
            set
            {
                _chargeDefinitionList = value;
            }
        }

        /// <summary>
        /// Gets or sets the reduced movement data.
        /// </summary>
        public ReducedMovementData ReducedMovementData
        {
            get
            {
                return _reducedMovementData;
            }
            set
            {
                _reducedMovementData = value;
            }
        }

        /// <summary>
        /// Gets or sets the movement direction.
        /// </summary>
        [Category("Motor Properties")]
        [Description("The movement direction")]
        public Direction MovementDirection { get; set; }

        /// <summary>
        /// Gets or sets the phase shift factor.
        /// </summary>
        [Category("Motor Properties")]
        [Description("The phase shift factor")]
        public double? PhaseShiftFactor { get; set; }

        /// <summary>
        /// Gets or sets the current limit.
        /// </summary>
        [Category("Motor Properties")]
        [Description("The current limit parameters values")]
        public CurrentLimit CurrentLimit
        {
            get
            {
                return _currentLimit;
            }
            set
            {
                _currentLimit = value;
            }
        }

        /// <summary>
        /// Gets or sets the gravity compensation.
        /// </summary>
        [Category("Motor Properties")]
        [Description("The current limit parameters values")]
        public GravityCompensation GravityCompensation
        {
            get
            {
                return _gravityCompensation;
            }
            set
            {
                _gravityCompensation = value;
            }
        }

        /// <summary>
        /// Gets or sets the moveable range in mm for linear axis or deg for rotational axis.
        /// </summary>
        [Browsable(false)]
        public Range<double> MoveableRange { get; set; }

        /// <summary>
        /// Gets or sets the security distance in mm for linear axis or deg for rotational axis.
        /// </summary>
        [Browsable(false)]
        public Range<double> SecurityDistance { get; set; }
        #endregion

        #region Positioning
        /// <summary>
        /// Gets or sets the displacment or home position offset.
        /// </summary>
        [Browsable(false)]
        public int? PositionOffset { get; set; }

        /// <summary>
        /// Gets a value indicating whether the displacement command SGO is done.
        /// </summary>
        [Browsable(false)]
        public bool IsDisplacementOrAlignmentDone
        {
            get
            {
                // Derived only from PositionOffset. ResetPositionOffset makes this false again,
                // and any non-null offset, including 0, counts as done.
                return this.PositionOffset.HasValue;
            }
        }

        /// <summary>
        /// Gets or sets the encoder disk displacement.
        /// </summary>
        [Browsable(false)]
        public int? EncoderDiskDisplacement { get; set; }

        /// <summary>
        /// Gets or sets the low resolution zero position [increments].
        /// The low resolution zero position was defined by the firmware during the position offset calibration when the axis was adjusted
        /// at the configured zero position and the encoder value was read and saved in the module configuration. This value is used in the low
        /// resolution position calculation. This value is not available for rotational axis and not used for the standard module.
        /// </summary>
        [Browsable(false)]
        public int? LowResolutionZeroPosition { get; set; }

        /// <summary>
        /// Gets or sets the low resolution offset [mm].
        /// For axis having low incremental encoder add this value or subtract this value dependending on movement
        /// direction that target position is in the middle of the step. This value is not available for rotational axis
        /// and not used for the standard module.
        /// This offset is calculated at initialization at the same time as the low resolution zero position.
        /// </summary>
        [Browsable(false)]
        public double? LowResolutionOffset { get; set; }

        /// <summary>
        /// Gets or sets the maximum travel distance in mm for Jerk-limitation in order to minimize surge in case of short-distance movements.
        /// </summary>
        [Category("Axis Properties")]
        [Description("max travel distance in Jerk-limitation in order to minimize surge in case of short-distance moves.")]
        public double Dmax { get; set; }

        /// <summary>
        /// Gets or sets the peak acc/dec damping coefficient [%] in Jerk-limitation in order to minimize surge.
        /// </summary>
        /// <remarks>
        /// 100% ==> no time penalization
        /// 50% ==> increasing exec time by 20%
        /// 0% ==> minimum jerk, minimum surge, increasing exec duration by 40%
        /// </remarks>
        [Category("Axis Properties")]
        [Description("peak acc/dec damping coefficient value in Jerk-limitation in order to minimize surge.")]
        public double Cpad { get; set; }

        #endregion

        /// <summary>
        /// Gets or sets the reset distance.
        /// </summary>
        [Category("Axis Properties")]
        [Description("The distance [incr] after which the position is reset")]
        public int ResetDistance { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the axis has a break.
        /// </summary>
        [Category("Axis Properties")]
        [Description("Whether the axis has a break")]
        public bool HasBrake { get; set; }

        /// <summary>
        /// Gets or sets the brake PWM.
        /// </summary>
        [Category("Axis Properties")]
        [Description("The PWM [%] of the activated brake")]
        public int BrakePWM { get; set; }

        /// <summary>
        /// Gets or sets the distance to move if the brake releases.
        /// </summary>
        [Category("Axis Properties")]
        [Description("The distance to move if the brake is released.")]
        public int BrakeReleaseDistance { get; set; }

        /// <summary>
        /// Gets or sets the steps for the move if the brake releases.
        /// </summary>
        [Category("Axis Properties")]
        [Description("The steps for the move if the brake is released.")]
        public int BrakeReleaseSteps { get; set; }

        /// <summary>
        /// Gets or sets the distance to move to test the brake.
        /// </summary>
        [Category("Axis Properties")]
        [Description("The distance to move to test the brake.")]
        public int BrakeTestDistance { get; set; }

        /// <summary>
        /// Gets or sets the torque to test the brake.
        /// </summary>
        [Category("Axis Properties")]
        [Description("The torque to test the brake.")]
        public double BrakeTestTorque { get; set; }

        /// <summary>
        /// Gets or sets the speed to test the brake.
        /// </summary>
        [Category("Axis Properties")]
        [Description("The speed to test the brake.")]
        public double BrakeTestSpeed { get; set; }

        /// <summary>
        /// Gets or sets the acceleration to test the brake.
        /// </summary>
        [Category("Axis Properties")]
        [Description("The acceleration to test the brake.")]
        public double BrakeTestAcceleration { get; set; }

        /// <summary>
        /// Gets or sets Optional module for brake GIO.
        /// </summary>
        [Category("Axis Properties")]
        [Description("Optional module for brake GIO")]
        public string BrakeGIOModule { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to set DO to 1 to brake (for Z brakes of Air FCA).
        /// </summary>
        [Category("Axis Properties")]
        [Description("True to set DO to 1 to brake (for z brakes of Air FCA)")]
        public bool BrakeActiveHigh { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the axis is linear.
        /// </summary>
        [Category("Axis Properties")]
        [Description("Whether the axis is linear or rotational")]
        public bool IsLinearAxis { get; set; }

        /// <summary>
        /// Gets or sets the contouring error (mm).
        /// </summary>
        [Category("Axis Properties")]
        [Description("The contouring error [mm]")]
        public double HoldContouringError { get; set; }

        /// <summary>
        /// Gets or sets the contouring error (mm).
        /// </summary>
        [Category("Axis Properties")]
        [Description("The contouring error [mm]")]
        public double MoveContouringError { get; set; }

        /// <summary>
        /// Gets or sets the position offset for a constant force move (mm).
        /// </summary>
        [Category("Axis Properties")]
        [Description("Defines the position offset for a constant force move [mm]")]
        public double ConstantTorquePositionOffset { get; set; }

        /// <summary>
        /// Gets or sets the distance limit for service interval [mm].
        /// </summary>
        [Category("Axis Properties")]
        [Description("Gets or sets the distance limit for service interval.")]
        public ulong DistanceServiceLimit
        {
            // ulong allows limits beyond the int range. Zero is also the value set by the
            // constructor.
            get { return _distanceServiceLimit; }
            set { _distanceServiceLimit = value; }
        }

        /// <summary>
        /// Gets or sets the counter limit for service interval.
        /// </summary>
        [Category("Axis Properties")]
        [Description("Gets or sets the counter limit for service interval.]")]
        public uint CyclesServiceLimit
        {
            get { return _cyclesServiceLimit; }
            set { _cyclesServiceLimit = value; }
        }

        /// <summary>
        /// Gets or sets the axis initalization parameters.
        /// </summary>
        [Category("Axis Initialization Properties")]
        [Description("The parameters for initialize the axis")]
        public AxisInitialization AxisInitialization
        {
            get
            {
                return _axisInitialization;
            }
            set
            {
                _axisInitialization = value;
            }
        }

        /// <summary>
        /// Gets or sets a list of predefined constant force move parameters.
        /// </summary>
        public List<ConstantForceMoveParameterSet> ConstantForceMoveParameterSets
        {
            get
            {
                return _constantForceMoveParameterSets;
            }
            set
            {
                _constantForceMoveParameterSets = value;
            }
        }

        /// <summary>
        /// Gets or sets the correction values mapped to the polepairs.
        /// </summary>
        public uint[] CorrectionValues
        {
            get
            {
                // Lazy creation takes place inside the getter, so reading the property has a side
                // effect. When PolePairs has a value, the first read allocates an all-zero array
                // of that length and keeps it. Later changes to PolePairs do not resize the array.
                if (_correctionValues == null)
                {
                    // With PolePairs null, the getter returns null and allocates nothing. A
                    // negative PolePairs makes the array allocation throw OverflowException.
                    if (this.PolePairs != null)
                    {
                        _correctionValues = new uint[this.PolePairs.Value];
                    }
                }

                return _correctionValues;
            }
            set
            {
                _correctionValues = value;
            }
        }

        /// <summary>
        /// Gets or sets the hard stop Offset.
        /// </summary>
        [XmlIgnore]
        public double HardStopOffset { get; set; }

        /// <summary>
        /// Resets the position offset.
        /// </summary>
        public void ResetPositionOffset()
        {
            // Setting the offset to null marks the displacement or alignment as not done, which
            // IsDisplacementOrAlignmentDone reports as false.
            this.PositionOffset = null;
        }
    }

    /// <summary>
    /// Representation of the configuration of the gravity compensation.
    /// </summary>
    [Serializable]
    public class GravityCompensation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GravityCompensation"/> class.
        /// </summary>
        public GravityCompensation()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GravityCompensation"/> class.
        /// </summary>
        /// <param name="source">The source object from which to copy parameters.</param>
        public GravityCompensation(GravityCompensation source)
        {
            // The copy constructor requires a source. Clone calls it only after its own null
            // check.
            if (source == null)
            {
                throw new ArgumentNullException("source", "GravityCompensation source must not be null for copy constructor!");
            }

            this.Slope = source.Slope;
            this.Intercept = source.Intercept;
        }

        /// <summary>
        /// Gets or sets the slope.
        /// </summary>
        public double Slope { get; set; }

        /// <summary>
        /// Gets or sets the intercept.
        /// </summary>
        public double Intercept { get; set; }
    }

    /// <summary>
    /// Representation of the configuration of the motor initialization.
    /// </summary>
    [Serializable]
    public class MotorInitialization
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MotorInitialization"/> class.
        /// </summary>
        public MotorInitialization()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MotorInitialization"/> class.
        /// </summary>
        /// <param name="source">The source object from which to copy parameters.</param>
        public MotorInitialization(MotorInitialization source)
        {
            // The copy constructor requires a source. Every property is copied, so adding a
            // property here requires adding it to the copy list as well.
            if (source == null)
            {
                throw new ArgumentNullException("source", "MotorInitialization source must not be null for copy constructor!");
            }

            this.Speed = source.Speed;
            this.Direction = source.Direction;
            this.RetryInverseDirection = source.RetryInverseDirection;
            this.Current = source.Current;
            this.ReducedCurrent = source.ReducedCurrent;
            this.EncoderOffset = source.EncoderOffset;
            this.HoldInitTime = source.HoldInitTime;
            this.SearchForEncoderIndex = source.SearchForEncoderIndex;
        }

        /// <summary>
        /// Gets or sets the speed.
        /// </summary>
        public double Speed { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to retry in the inverse direction.
        /// </summary>
        public bool RetryInverseDirection { get; set; }

        /// <summary>
        /// Gets or sets the current.
        /// </summary>
        public double Current { get; set; }

        /// <summary>
        /// Gets or sets the reduced current.
        /// </summary>
        public double ReducedCurrent { get; set; }

        /// <summary>
        /// Gets or sets the encoder offset.
        /// </summary>
        public double EncoderOffset { get; set; }

        /// <summary>
        /// Gets or sets the hold time of the initialization.
        /// </summary>
        public int HoldInitTime { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to search for the encoder index.
        /// </summary>
        public bool SearchForEncoderIndex { get; set; }

        /// <summary>
        /// Gets or sets the direction.
        /// </summary>
        public Direction Direction { get; set; }
    }

    /// <summary>
    /// Represents the configuration for an controller.
    /// </summary>
    [Serializable]
    public class PIDConfiguration
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PIDConfiguration"/> class.
        /// </summary>
        public PIDConfiguration()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PIDConfiguration"/> class.
        /// </summary>
        /// <param name="controllerType">The controller.</param>
        /// <param name="kp">The kp parameter.</param>
        /// <param name="outputRange">The range of the output.</param>
        /// <param name="ki">The ki parameter.</param>
        /// <param name="kd">The kd parameter.</param>
        /// <param name="integralOutputLimit">Limits the output of the integral part.</param>
        /// <param name="integralOutputReset">Whether the integral part of the PID controller will be reset before hold or move.</param>
        public PIDConfiguration(PIDControllerType controllerType, double kp, Range<double> outputRange, double ki, double kd, double integralOutputLimit, IntegralOutputReset integralOutputReset)
        {
            // These bounds are checked only in this constructor. The property setters and the
            // parameterless constructor, which XML deserialization uses, accept any value.
            if (kp < 0.0 || kp > 31.999)
            {
                throw new ArgumentOutOfRangeException("kp", "kp must be between 0.0 and 31.999");
            }

            // Range<double> is read without a null check, so a null outputRange throws
            // NullReferenceException instead of ArgumentException. The output range must straddle
            // zero: Min is in [-1, 0] and Max is in [0, 1].
            if (outputRange.Min < -1.0 || outputRange.Min > 0.0)
            {
                throw new ArgumentOutOfRangeException("outputRange", "outputRange.Min must be between -1.0 and 0.0");
            }

            if (outputRange.Max < 0.0 || outputRange.Max > 1.0)
            {
                throw new ArgumentOutOfRangeException("outputRange", "outputRange.Max must be between 0.0 and 1.0");
            }

            // Ki is the only gain that may be negative. Kd has a lower ceiling (15.999) than Kp
            // and Ki (31.999).
            if (ki < -31.999 || ki > 31.999)
            {
                throw new ArgumentOutOfRangeException("ki", "ki must be between -31.999 and 31.999");
            }

            if (kd < 0.0 || kd > 15.999)
            {
                throw new ArgumentOutOfRangeException("kd", "kd must be between 0.0 and 15.999 ");
            }

            if (integralOutputLimit < 0.0 || integralOutputLimit > 1.0)
            {
                throw new ArgumentOutOfRangeException("integralOutputLimit", "integralOutputLimit must be between 0.0 and 1.0 ");
            }

            this.PIDController = controllerType;
            this.Kp = kp;
            // The range is stored by reference, so later changes to the caller's Range object show
            // through here.
            this.OutputRange = outputRange;
            this.Ki = ki;
            this.Kd = kd;
            this.IntegralOutputLimit = integralOutputLimit;
            this.IntegralOutputReset = integralOutputReset;
        }

        /// <summary>
        /// Gets or sets the controller type.
        /// </summary>
        [Category("Controller")]
        [Description("The controller to configure")]
        public PIDControllerType PIDController { get; set; }

        /// <summary>
        /// Gets or sets the kp parameter.
        /// </summary>
        [Category("Parameter")]
        [Description("The proportional gain")]
        public double Kp { get; set; }

        /// <summary>
        /// Gets or sets the output range.
        /// </summary>
        [Category("Motor Properties")]
        [Description("The range of output")]
        public Range<double> OutputRange { get; set; }

        /// <summary>
        /// Gets or sets the ki parameter.
        /// </summary>
        [Category("Parameter")]
        [Description("The integral gain")]
        public double Ki { get; set; }

        /// <summary>
        /// Gets or sets the  kd parameter.
        /// </summary>
        [Category("Parameter")]
        [Description("The derivative gain")]
        public double Kd { get; set; }

        /// <summary>
        /// Gets or sets the integral output limit.
        /// </summary>
        [Category("Parameter")]
        [Description("Defines the upper and lower limit of the integral output")]
        public double IntegralOutputLimit { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the integral part of the PID controller will be reset before hold or move.
        /// </summary>
        [Category("Parameter")]
        [Description("Defines whether the integral part of the PID controller will be reset before hold or move.")]
        public IntegralOutputReset IntegralOutputReset { get; set; }
    }

    /// <summary>
    /// Configuration for reduced movement limits.
    /// </summary>
    [Serializable]
    public class ReducedMovementData : IReducedMovementData
    {
        private double _maxSpeed;
        private double _maxAcceleration;
        private double _maxForceFactor;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReducedMovementData"/> class.
        /// </summary>
        public ReducedMovementData()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReducedMovementData"/> class.
        /// </summary>
        /// <param name="speedLimit">The speed limit.</param>
        /// <param name="accelerationLimit">The acceleration limit.</param>
        /// <param name="forceLimitFactor">The force limit factor.</param>
        /// <param name="allowDropSpeedLimit">If dropping the speed limit is allowed to continue in case it is exceeded after initialization.</param>
        /// <param name="allowDropAccelerationLimit">If dropping the acceleration limit is allowed to continue in case it is successively exceeded after initialization.</param>
        /// <param name="allowDropForceLimit">If dropping the force limit is allowed to continue in case it is successively exceeded after initialization.</param>
        public ReducedMovementData(
            double speedLimit,
            double accelerationLimit,
            double forceLimitFactor,
            bool allowDropSpeedLimit,
            bool allowDropAccelerationLimit,
            bool allowDropForceLimit)
        {
            this.MaxSpeed = speedLimit;
            this.MaxAcceleration = accelerationLimit;
            this.MaxForceFactor = forceLimitFactor;
            this.AllowDropSpeed = allowDropSpeedLimit;
            this.AllowDropAcceleration = allowDropAccelerationLimit;
            this.AllowDropForce = allowDropForceLimit;
        }

        /// <summary>
        /// Gets or sets the speed limit.
        /// </summary>
        public double MaxSpeed
        {
            get
            {
                return _maxSpeed;
            }

            set
            {
                // Negative limits are clamped to 0 rather than rejected. For example, -5 is stored
                // as 0. NaN fails the comparison and also becomes 0.
                _maxSpeed = value >= 0.0 ? value : 0.0;
            }
        }

        /// <summary>
        /// Gets or sets the acceleration limit.
        /// </summary>
        public double MaxAcceleration
        {
            get
            {
                return _maxAcceleration;
            }

            set
            {
                // This uses the same clamping as MaxSpeed: negative or NaN values become 0.
                _maxAcceleration = value >= 0.0 ? value : 0.0;
            }
        }

        /// <summary>
        /// Gets or sets the force limit factor.
        /// </summary>
        public double MaxForceFactor
        {
            get
            {
                return _maxForceFactor;
            }

            set
            {
                // The factor must lie in [0, 1]. Anything outside it, including NaN, is replaced
                // by 0 instead of being clamped to the nearest bound. For example, 1.2 becomes 0,
                // not 1.
                if (value >= 0.0 && value <= 1.0)
                {
                    _maxForceFactor = value;
                }
                else
                {
                    _maxForceFactor = 0.0;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether if dropping the speed limit is allowed to continue in case it is exceeded after initialization.
        /// </summary>
        public bool AllowDropSpeed { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether or not if dropping the acceleration limit is allowed to continue in case it is successively exceeded after initialization.
        /// </summary>
        public bool AllowDropAcceleration { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether or not if dropping the force limit is allowed to continue in case it is successively exceeded after initialization.
        /// </summary>
        public bool AllowDropForce { get; set; }
    }
}
