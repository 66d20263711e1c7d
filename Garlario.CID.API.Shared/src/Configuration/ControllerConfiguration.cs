using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Garlario.CID.API.Shared.Configuration
{
  /// <summary>
  /// Configuration for a controller.
  /// </summary>
  [Serializable]
  public class ControllerConfiguration
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ControllerConfiguration"/> class.
    /// </summary>
    public ControllerConfiguration()
    {
      // The list is created so code can add PID entries straight away; XmlSerializer fills the
      // same list when reading.
      this.PIDConfigurations = new List<PIDConfiguration>();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ControllerConfiguration"/> class.
    /// </summary>
    /// <param name="condition">The condition.</param>
    public ControllerConfiguration(string condition)
      : this()
    {
      this.Condition = condition;
    }

    /// <summary>
    /// Gets or sets the condition.
    /// </summary>
    /// <value>The condition.</value>
    public string Condition { get; set; }

    /// <summary>
    /// Gets or sets the pid configurations.
    /// </summary>
    /// <value>The pid configurations.</value>
    public List<PIDConfiguration> PIDConfigurations { get; set; }
  }
}
