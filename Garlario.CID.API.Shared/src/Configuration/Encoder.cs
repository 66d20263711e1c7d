using System;
using System.ComponentModel;

namespace Garlario.CID.API.Shared.Configuration
{
  /// <summary>
  /// Encoder configuration.
  /// </summary>
  [Serializable]
  public class Encoder
  {
    /// <summary>
    /// Direction of the encoder
    /// </summary>
    public enum EncoderDirection
    {
      /// <summary>
      /// Normal
      /// </summary>
      N = 0,
      /// <summary>
      /// Reversed
      /// </summary>
      R = 1
    }

    /// <summary>
    /// Backing fields for plain pass-through properties. The setters do no validation, so zero or
    /// negative line counts are stored as given.
    /// </summary>
    private int _linesPerRotation;
    private int _linesPerPolePair;
    private bool _enableInIndexMonitoring;

    /// <summary>
    /// Initializes a new instance of the <see cref="Encoder"/> class.
    /// </summary>
    public Encoder()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Encoder"/> class.
    /// </summary>
    public Encoder(int type)
    {
      this.Type = (EncoderType)type;
    }

    /// <summary>
    /// Gets or sets the encoder type.
    /// </summary>
    /// <value>The encoder type.</value>
    [Category("Encoder Type")]
    [Description("The encoder type")]
    public EncoderType Type { get; set; }

    /// <summary>
    /// Gets or sets the number of encoder lines per rotation.
    /// </summary>
    /// <value>The units.</value>
    [Category("Encoder Parameters")]
    [Description("The number of encoder lines per rotation.")]
    public int LinesPerRotation
    {
      get
      {
        return this._linesPerRotation;
      }

      set
      {
        this._linesPerRotation = value;
      }
    }

    /// <summary>
    /// Gets or sets the direction of the encoder.
    /// </summary>
    /// <value>The direction.</value>
    [Category("Encoder Parameters")]
    [Description("The direction")]
    public EncoderDirection Direction { get; set; }

    /// <summary>
    /// Gets or sets the number of encoder lines pole pair.
    /// </summary>
    /// <value>The units.</value>
    [Category("Encoder Parameters")]
    [Description("The number of encoder lines pole pair.")]
    public int LinesPerPolePair
    {
      get
      {
        return this._linesPerPolePair;
      }

      set
      {
        this._linesPerPolePair = value;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether [enable in index monitoring].
    /// </summary>
    /// <value>A value indicating whether [enable in index monitoring].</value>
    [Category("Encoder Parameters")]
    [Description("Shall index monitoring be enabled; only used for QEP encoders.")]
    public bool EnableInIndexMonitoring
    {
      get
      {
        return this._enableInIndexMonitoring;
      }

      set
      {
        // The description limits this flag to QEP encoders, but the setter does not check Type, so
        // the value is stored for every encoder.
        this._enableInIndexMonitoring = value;
      }
    }
  }
}
