using System;

namespace Garlario.CID.API.Shared.Configuration
{
  /// <summary>
  /// Class containing current limit tuning parameters.
  /// </summary>
  [Serializable]
  public class CurrentLimit
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="CurrentLimit"/> class.
    /// </summary>
    public CurrentLimit()
    {
    }

    /// <summary>
    /// Copy constructor creating a deep copy of the given CurrentLimit instance
    /// </summary>
    /// <param name="source">The CurrentLimit instance to be copied</param>
    public CurrentLimit(CurrentLimit source)
    {
      // A null source throws at once instead of failing on the first field read.
      if (source == null)
      {
        throw new ArgumentNullException(nameof(source), "Source instance must not be null for copy constructor!");
      }

      // Any property added to this class must also be copied here, or clones will silently fall
      // back to zero.
      MaxCurrent = source.MaxCurrent;
      CurrentTimeConstant = source.CurrentTimeConstant;
      MaxCurrentBoost = source.MaxCurrentBoost;
    }

    /// <summary>
    /// Gets or sets the max current.
    /// </summary>
    /// <value>The max current in A.</value>
    public double MaxCurrent { get; set; }

    /// <summary>
    /// Gets or sets the current time constant.
    /// </summary>
    /// <value>The current time constant.</value>
    public double CurrentTimeConstant { get; set; }

    /// <summary>
    /// Gets or sets the max current boost.
    /// </summary>
    /// <value>The max current boost.</value>
    public double MaxCurrentBoost { get; set; }
  }
}
