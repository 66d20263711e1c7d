/*
 * Value-style identifier built from a string id, an index and the owning instrument id. Two
 * instances are equal when all three parts match. The hash combines the same three parts, so equal
 * ids hash alike and the type works as a dictionary key.
 */
using System;

namespace Garlario.CID.API.Shared
{
    /// <summary>
    ///     Represents the id if a physical unit (independent of construction version).
    /// </summary>
    public class DeviceId
    {
        public DeviceId(string id, int index, InstrumentId instrumentId)
        {
            Id = id;
            Index = index;
            InstrumentId = instrumentId;
        }

        public string Id { get; }
        public int Index { get; }
        public InstrumentId InstrumentId { get; }

        /// <inheritdoc />
        public override string ToString()
        {
            return string.Format("{0} / {1} : {2}", InstrumentId, Id, Index);
        }

        /// <inheritdoc />
        protected bool Equals(DeviceId other)
        {
            return string.Equals(Id, other.Id) && Index == other.Index && Equals(InstrumentId, other.InstrumentId);
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // Runtime types must match exactly, so a derived instance never equals a plain
            // DeviceId that has the same parts.
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((DeviceId) obj);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = Id != null ? Id.GetHashCode() : 0;
                // Multiplying by 397 before each xor mixes the parts, so swapping values between
                // fields usually changes the hash. Unchecked lets the product wrap on overflow
                // instead of throwing.
                hashCode = (hashCode*397) ^ Index;
                hashCode = (hashCode*397) ^ (InstrumentId != null ? InstrumentId.GetHashCode() : 0);
                return hashCode;
            }
        }
    }
}
