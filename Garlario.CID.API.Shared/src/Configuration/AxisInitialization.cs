using System;

namespace Garlario.CID.API.Shared.Configuration
{
  /// <summary>
  /// Contains all data to initialize an axis
  /// </summary>
  [Serializable]
  public class AxisInitialization
  {
    /// <summary>
    /// Parameterless constructor for XmlSerializer and callers that fill in the properties
    /// afterwards.
    /// </summary>
    public AxisInitialization()
    {
    }

    /// <summary>
    /// Copy constructor creating a deep copy of the given AxisInitialization instance.
    /// </summary>
    /// <param name="source">An AxisInitialization instance that should be cloned.</param>
    public AxisInitialization(AxisInitialization source)
    {
      if (source == null)
      {
        throw new ArgumentNullException(nameof(source), "MotorInitialization source must not be null for copy constructor!");
      }

      InitType = source.InitType;
      EventCondition = source.EventCondition;
      IsrBinding = source.IsrBinding;
      Speed = source.Speed;
      Acceleration = source.Acceleration;
      Force = source.Force;
      BackForce = source.BackForce;
      MovementDirection = source.MovementDirection;
      I2cEncoderSuffix = source.I2cEncoderSuffix;
      SensorName = source.SensorName;
      MoveDirectionIfSensorIsActive = source.MoveDirectionIfSensorIsActive;
      MoveDistanceForSecondSensorInitialization = source.MoveDistanceForSecondSensorInitialization;
      StopTimeAfterEvent = source.StopTimeAfterEvent;
      PositionAtSensorInit = source.PositionAtSensorInit;
      PositionAtSensorInitFirstIntialize = source.PositionAtSensorInitFirstIntialize;
      PositionAtSensorInitSecondIntialize = source.PositionAtSensorInitSecondIntialize;
    }

    /// <summary>
    /// Nullable properties below are left null when not set. Callers and the serializer treat null
    /// as "not configured" rather than zero.
    /// </summary>
    public AxisInitType InitType { get; set; }

    /// <summary>
    /// Gets or sets the I2C encoder suffix.
    /// </summary>
    /// <value>The I2C encoder suffix to be updated during init of axis or module depending on initialization type.</value>
    public AvailableID I2cEncoderSuffix { get; set; }

    /// <summary>
    /// Gets or sets the event condition of the axis init.
    /// </summary>
    /// <value>The event condition.</value>
    public DigitalInputEventCondition? EventCondition { get; set; }

    /// <summary>
    /// Gets or Sets the isr binding defintition
    /// </summary>
    public DigitalInputBinding? IsrBinding { get; set; }

    /// <summary>
    /// The speed [mm / s].
    /// </summary>
    public double Speed { get; set; }

    /// <summary>
    /// The acceleration [mm / s^2].
    /// </summary>
    public double Acceleration { get; set; }

    /// <summary>
    /// The force [variable force unit].
    /// </summary>
    public double Force { get; set; }

    /// <summary>
    /// Back force [variable force unit]: zero means disable back force and positive/negative/nullable value means enable back force.
    /// </summary>
    public double? BackForce { get; set; }

    /// <summary>
    /// The movement direction.
    /// </summary>
    public Direction MovementDirection { get; set; }

    /// <summary>
    /// Gets or sets the move distance for second sensor initialization.
    /// </summary>
    /// <value>
    /// The move distance in mm for second sensor initialization.
    /// </value>
    public double? MoveDistanceForSecondSensorInitialization { get; set; }

    /// <summary>
    /// Gets or sets the move direction if sensor is active.
    /// </summary>
    /// <value>
    /// The move direction if sensor is active.
    /// </value>
    public Direction? MoveDirectionIfSensorIsActive { get; set; }

    /// <summary>
    /// Gets or sets the position at sensor initialization.
    /// </summary>
    /// <value>
    /// The position at sensor initialization in mm.
    /// </value>
    public double? PositionAtSensorInit { get; set; }

    /// <summary>
    /// Gets or sets the position at sensor init first initialize.
    /// </summary>
    /// <value>The position at sensor init first initialize.</value>
    public double? PositionAtSensorInitFirstIntialize { get; set; }

    /// <summary>
    /// Gets or sets the position at sensor init second intialize.
    /// </summary>
    /// <value>The position at sensor init second intialize.</value>
    public double? PositionAtSensorInitSecondIntialize { get; set; }

    /// <summary>
    /// Gets or sets the name of the sensor.
    /// </summary>
    /// <value>The name of the sensor.</value>
    public string SensorName { get; set; }

    /// <summary>
    /// Gets or sets the stop time after event.
    /// </summary>
    /// <value>The stop time after event in ms.</value>
    public int? StopTimeAfterEvent { get; set; }
  }
}
