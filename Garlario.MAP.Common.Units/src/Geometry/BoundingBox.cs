using System;

namespace Garlario.MAP.Common.Units.Geometry
{
    /// <summary>
    ///     An axis-aligned box given by two opposite corners.
    /// </summary>
    public class BoundingBox : IEquatable<BoundingBox>
    {
        public BoundingBox(ImmutableVector3 corner1, ImmutableVector3 corner2)
        {
            Corner1 = corner1;
            Corner2 = corner2;
        }

        public ImmutableVector3 Corner1 { get; }

        public ImmutableVector3 Corner2 { get; }

        /// <summary>
        ///     Equality is based on <see cref="Corner1"/> and <see cref="Corner2"/>.
        /// </summary>
        public bool Equals(BoundingBox other)
        {
            return !ReferenceEquals(other, null) && Corner1.Equals(other.Corner1) && Corner2.Equals(other.Corner2);
        }

        public override bool Equals(object obj)
        {
            return obj is BoundingBox other && Equals(other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Corner1, Corner2);
        }

        public override string ToString()
        {
            return $"{Corner1} - {Corner2}";
        }
    }
}
