using System;
using System.ComponentModel;

namespace Garlario.CID.API.Shared.Configuration
{
  /// <summary>
  /// Controller to use.
  /// </summary>
  [Serializable]
  public class Controller
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="Controller"/> class.
    /// </summary>
    public Controller()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Controller"/> class.
    /// </summary>
    public Controller(string name, int type)
    {
      this.ControllerName = name;
      this.EncoderType = (EncoderType)type;
    }

    /// <summary>
    /// Gets or sets the controller name.
    /// </summary>
    /// <value>The controller name.</value>
    [Category("Controller")]
    [Description("The controller")]
    public string ControllerName { get; set; }
    /// <summary>
    /// Gets or sets the encoder type to assign to the controller
    /// </summary>
    /// <value>The encoder type.</value>
    [Category("Encoder")]
    [Description("The encoder type to assign to the controller")]
    public EncoderType EncoderType { get; set; }
  }
}
