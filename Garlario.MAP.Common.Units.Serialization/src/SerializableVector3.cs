/*
 * Holds a settable X, Y and Z as doubles and converts to and from ImmutableVector3, copying the
 * three components into a new instance in each direction.
 */
using System;
using Garlario.MAP.Common.Units.Geometry;
using Garlario.MAP.Common.Units.Serialization;

namespace Garlario.MAP.Common.Units.Serialization.Geometry
{
  [Serializable]
  public class SerializableVector3
  {
    #region Properties 
    public double X { get; set; }
    public double Y { get; set; }
    public double Z { get; set; }
    #endregion
    
    #region CTors
    public SerializableVector3(double x, double y,double z) 
    {
      X = x;
      Y = y;
      Z = z;
    }

    /// <summary>
    /// Chains to the three-value constructor, so a new instance starts at the origin (0, 0, 0).
    /// </summary>
    public SerializableVector3() : this(0, 0, 0) { }

    public SerializableVector3(SerializableVector3 v) : this(v.X, v.Y, v.Z) { }

    public SerializableVector3(ImmutableVector3 v) : this(v.X, v.Y, v.Z) { }
    #endregion

    #region Conversion 
    public static implicit operator ImmutableVector3(SerializableVector3 v)
    {
      // If v is null, this instance call throws a NullReferenceException.
      return v.ToImmutableVector3();
    }

    public static explicit operator SerializableVector3(ImmutableVector3 v)
    {
      // The doubles are copied, so later changes to the result's properties leave v untouched.
      return new SerializableVector3(v);
    }

    public ImmutableVector3 ToImmutableVector3()
    {
      return new ImmutableVector3(X, Y, Z);
    }
    #endregion
  }

}
