/*
 * Identifier built from a string id, an index and the owning DeviceId, so equality and hashing
 * nest: two module ids match only when their device ids match too, and through those the
 * instrument ids. ToString chains in the same way and shows the instrument, device and module
 * parts.
 */
using System;

namespace Garlario.CID.API.Shared
{
    /// <summary>
    ///     Represents the id of a maxon/can module (independent of construction version).
    /// </summary>
    public class ModuleId
    {
        public ModuleId(string id, int index, DeviceId deviceId)
        {
            Id = id;
            Index = index;
            DeviceId = deviceId;
        }

        public string Id { get; }
        public int Index { get; }
        public DeviceId DeviceId { get; }

        /// <inheritdoc />
        protected bool Equals(ModuleId other)
        {
            return string.Equals(Id, other.Id) && Index == other.Index && Equals(DeviceId, other.DeviceId);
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
            // Only an exact runtime type match can be equal, so a derived instance never equals a
            // plain ModuleId.
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((ModuleId) obj);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = Id != null ? Id.GetHashCode() : 0;
                // The hash mixes the id, the index and the device hash using the 397 multiplier,
                // and unchecked lets the product wrap instead of throwing.
                hashCode = (hashCode*397) ^ Index;
                hashCode = (hashCode*397) ^ (DeviceId != null ? DeviceId.GetHashCode() : 0);
                return hashCode;
            }
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return string.Format("{0} / {1} : {2}", DeviceId, Id, Index);
        }
    }
}
