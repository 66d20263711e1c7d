using System;
using Garlario.MAP.Common.Units.Guards;

namespace Garlario.MAP.Common.Units.Geometry
{
    /// <summary>
    ///     A class that describes a BoundingBox that can be identified (<see cref="Identifier" />) and
    ///     named (<see cref="Name" />).
    /// </summary>
    public sealed class TrackableBoundingBox : BoundingBox, IEquatable<TrackableBoundingBox>
    {
        /// <summary>
        ///     Creates a trackable bounding box from two corners and an identifier.
        /// </summary>
        /// <remarks>
        ///     It is save to pass <c>null</c> as <paramref name="name" />
        ///     or <c>String.Empty</c>. It is assumed that this bounding box has no name.
        /// </remarks>
        public TrackableBoundingBox(ImmutableVector3 corner1, ImmutableVector3 corner2, [CanBeNull] string name,
                                    Guid identifier) : base(corner1, corner2)
        {
            // Null is stored as an empty string, so a null name and an empty name give equal
            // boxes.
            Name = name ?? string.Empty;
            // The identifier is used as given; nothing here checks it for Guid.Empty or
            // duplicates.
            Identifier = identifier;
        }

        /// <summary>
        ///     Creates a trackable bounding box from a basic box and an identifier.
        /// </summary>
        /// <remarks>
        ///     It is save to pass <c>null</c> as <paramref name="name" />. It is assumed that
        ///     this element has no string if <paramref name="name" /> is <c>null</c>.
        /// </remarks>
        public TrackableBoundingBox([NotNull] BoundingBox boundingBox, [CanBeNull] string name, Guid identifier)
            : this(NotNullBoundingBox(boundingBox).Corner1, NotNullBoundingBox(boundingBox).Corner2, name, identifier)
        {
        }

        /// <summary>
        ///     The identifier of this bounding box.
        /// </summary>
        /// <remarks>
        ///     At run-time, this is a unique identifier for this bounding box.
        ///     Note that the string <see cref="Name" /> is not necessarily unique at runtime,
        ///     so that to track different instances of the <c>same</c> device, use the <see cref="Identifier" /> instead.
        /// </remarks>
        public Guid Identifier { get; }

        /// <summary>
        ///     The name of this bounding box; empty if none was given.
        /// </summary>
        [NotNull]
        public string Name { get; }

        /// <summary>
        /// Matches by identifier alone, so boxes with different corners or names still count as the
        /// same part; a null argument always gives false.
        /// </summary>
        public static bool IsSamePart(TrackableBoundingBox b1, TrackableBoundingBox b2)
        {
            return b1 != null && b2 != null && b1.Identifier.Equals(b2.Identifier);
        }

        /// <inheritdoc cref="object.ToString()" />
        public override string ToString()
        {
            // The corner text comes from BoundingBox.ToString and is appended after the name and
            // identifier.
            return string.Format("{0} [{1}], Id [{2}], Corners {3}", nameof(Name), Name, Identifier, base.ToString());
        }

        /// <summary>
        ///     Equality is based on <see cref="BoundingBox.Corner1" />, <see cref="BoundingBox.Corner2" />,
        ///     <see cref="Identifier" /> and string.Compare(<see cref="Name" />,<see cref="Name" />)
        /// </summary>
        public bool Equals(TrackableBoundingBox other)
        {
            // Names are compared culture-sensitively under the invariant culture, not ordinally,
            // and are case-sensitive.
            return !ReferenceEquals(other, null)
                   && Identifier.Equals(other.Identifier)
                   && string.Compare(Name, other.Name, StringComparison.InvariantCulture) == 0
                   && base.Equals(other);
        }

        /// <inheritdoc cref="object.Equals(object)" />
        public override bool Equals(object obj)
        {
            // Only another TrackableBoundingBox can be equal; a plain BoundingBox with the same
            // corners is not.
            return obj is TrackableBoundingBox tbb && Equals(tbb);
        }

        /// <inheritdoc cref="object.GetHashCode()"/>
        public override int GetHashCode()
        {
            // Hashing on the identifier alone stays consistent with Equals, since equal boxes
            // always share an identifier.
            return Identifier.GetHashCode();
        }
        
        /// <summary>
        /// Used inside the constructor chain so a null box is reported before its corners are read.
        /// </summary>
        private static BoundingBox NotNullBoundingBox(BoundingBox boundingBox)
        {
            PreCondition.AssertNotNull(boundingBox, nameof(boundingBox));
            return boundingBox;
        }
    }
}
