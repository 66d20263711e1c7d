using System;

namespace Garlario.CID.API.Shared.Configuration
{
  /// <summary>
  /// Class containing the feed forward parameters.
  /// </summary>
  [Serializable]
  public class FeedForward
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="FeedForward"/> class.
    /// </summary>
    public FeedForward()
    {
    }

    /// <summary>
    /// Copy constructor creating a deep copy of the given instance
    /// </summary>
    /// <param name="source">The FeedForward instance to be copied</param>
    public FeedForward(FeedForward source)
    {
      if (source == null)
      {
        // The error text names MotorInitialization even though the parameter belongs to
        // FeedForward.
        throw new ArgumentNullException(nameof(source), "MotorInitialization source must not be null for copy constructor!");
      }

      Acceleration = source.Acceleration;
      Deceleration = source.Deceleration;
      Speed = source.Speed;
    }

    /// <summary>
    /// Gets or sets the feed forward acceleration.
    /// </summary>
    /// <value>The acceleration.</value>
    public double Acceleration { get; set; }

    /// <summary>
    /// Gets or sets the feed forward speed.
    /// </summary>
    /// <value>The speed.</value>
    public double Speed { get; set; }

    /// <summary>
    /// Gets or sets the feed forward deceleration.
    /// </summary>
    /// <value>The deceleration.</value>
    public double Deceleration { get; set; }
  }
}
