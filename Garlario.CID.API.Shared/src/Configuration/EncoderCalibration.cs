using System;

namespace Garlario.CID.API.Shared.Configuration
{
  /// <summary>
  /// Stores configuration parameters for a calibration process
  /// </summary>
  [Serializable]
  public class EncoderCalibration
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="EncoderCalibration"/> class.
    /// </summary>
    public EncoderCalibration()
    {
    }

    /// <summary>
    /// Gets or sets the speed used while calibrating [in mm/s]
    /// </summary>
    /// <value>The speed in mm/s.</value>
    public double Speed { get; set; }

    /// <summary>
    /// Gets or sets the current used during calibration [in A]
    /// </summary>
    /// <value>The current [in A].</value>
    public double Current { get; set; }

    /// <summary>
    /// Gets or sets the reduced holding current used during calibration [in A]
    /// </summary>
    /// <value>The holding current [in A].</value>
    public double ReducedCurrent { get; set; }

    /// <summary>
    /// Gets or sets the encoder offset [in mm]
    /// </summary>
    /// <value>The encoder offset [in mm].</value>
    public double EncoderOffset { get; set; }

    /// <summary>
    /// Gets or sets the hold init time.
    /// </summary>
    /// <value>The hold initialize time.</value>
    public int HoldInitTime { get; set; }

    /// <summary>
    /// Gets and sets the direction to calibrate towards
    /// </summary>
    /// <value>The direction.</value>
    public Direction Direction { get; set; }
  }
}
