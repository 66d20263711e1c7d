/*
 * A serializable, mutable axis-aligned box held as two corners, convertible to and from the
 * geometry library's BoundingBox. The six-number constructor, used by the other constructors and
 * Clone, rejects zero-thickness axes and sorts coordinates so P1 holds minimums and P2 maximums;
 * the parameterless constructor and property setters bypass that rule.
 */
using System;
using Garlario.MAP.Common.Units.Geometry;

namespace Garlario.MAP.Common.Units.Serialization.Geometry
{
  [Serializable]
  public class SerializableBoundingBox : ICloneable
  {
    public SerializableBoundingBox(SerializableVector3 p1, SerializableVector3 p2) : this(p1.X, p1.Y, p1.Z, p2.X, p2.Y, p2.Z)
    {
    }

    public SerializableBoundingBox(BoundingBox box) : this(box.Corner1.X, box.Corner1.Y, box.Corner1.Z, box.Corner2.X, box.Corner2.Y, box.Corner2.Z)
    {
    }

    public SerializableBoundingBox(double x1, double y1, double z1, double x2, double y2, double z2)
    {
      // double.Epsilon is the smallest positive double, so only exactly equal coordinates are
      // rejected; 1.0 and 1.0000001 pass.
      if (Math.Abs(x1 - x2) < double.Epsilon)
        throw new ArgumentException("Invalid X dimension - dimension must not be zero", nameof(x1));
      if (Math.Abs(y1 - y2) < double.Epsilon)
        throw new ArgumentException("Invalid Y dimension - dimension must not be zero", nameof(y1));
      if (Math.Abs(z1 - z2) < double.Epsilon)
        throw new ArgumentException("Invalid Z dimension - dimension must not be zero", nameof(z1));

      // Example: corners (5,0,2) and (1,3,2.5) give P1 (1,0,2) and P2 (5,3,2.5).
      P1 = new SerializableVector3(Math.Min(x1, x2), Math.Min(y1, y2), Math.Min(z1, z2));
      P2 = new SerializableVector3(Math.Max(x1, x2), Math.Max(y1, y2), Math.Max(z1, z2));
    }

    public SerializableBoundingBox()
    {
    }

    public SerializableVector3 P1 { get; set; }

    public SerializableVector3 P2 { get; set; }

    public static implicit operator BoundingBox(SerializableBoundingBox bb)
    {
      return bb.ToBoundingBox();
    }

    public static explicit operator SerializableBoundingBox(BoundingBox bb)
    {
      return new SerializableBoundingBox(bb);
    }

    public BoundingBox ToBoundingBox()
    {
      return new BoundingBox(new ImmutableVector3(P1.X, P1.Y, P1.Z), new ImmutableVector3(P2.X, P2.Y, P2.Z)); 
    }

    public bool IsPointInside(SerializableVector3 point)
    {
      // Bounds are inclusive, so points on a face count as inside; this relies on P1 not exceeding
      // P2 on any axis.
      return P1.X <= point.X && point.X <= P2.X && P1.Y <= point.Y && point.Y <= P2.Y && P1.Z <= point.Z && point.Z <= P2.Z;
    }

    public object Clone()
    {
      // New corner vectors are passed through the validating constructor, so the clone shares no
      // corner object with the original.
      return new SerializableBoundingBox(new SerializableVector3(P1), new SerializableVector3(P2));
    }
  }
}
