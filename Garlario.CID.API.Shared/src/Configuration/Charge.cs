using System;
using System.ComponentModel;

namespace Garlario.CID.API.Shared.Configuration
{
  /// <summary>
  /// Contains charge tuning parameters.
  /// </summary>
  [Serializable]
  public class Charge
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="Charge"/> class.
    /// </summary>
    public Charge()
    {
      // The ranges are created up front so callers and XmlSerializer never see a null range on a
      // new instance.
      this.SpeedRange = new Range<double>();
      this.AccelerationRange = new Range<double>();
      this.DecelerationRange = new Range<double>();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Charge"/> class.
    /// </summary>
    /// <param name="condition">The condition.</param>
    public Charge(ChargeCondition condition)
      : this()
    {
      this.Condition = condition;
    }

    /// <summary>
    /// Gets or sets the condition.
    /// </summary>
    /// <value>The condition.</value>
    public ChargeCondition Condition { get; set; }

    /// <summary>
    /// Gets or sets the speed range.
    /// </summary>
    /// <value>The speed range.</value>
    [Category("Motor Properties")]
    [Description("The range of speed [mm / s]")]
    public Range<double> SpeedRange { get; set; }

    /// <summary>
    /// Gets or sets the acceleration range.
    /// </summary>
    /// <value>The acceleration range.</value>
    [Category("Motor Properties")]
    [Description("The range of acceleration [mm / s^2]")]
    public Range<double> AccelerationRange { get; set; }

    /// <summary>
    /// Gets or sets the deceleration range.
    /// </summary>
    /// <value>The deceleration range.</value>
    [Category("Motor Properties")]
    [Description("The range of deceleration [mm / s^2]")]
    public Range<double> DecelerationRange { get; set; }
  }
}
