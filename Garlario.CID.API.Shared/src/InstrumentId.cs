using System;

namespace Garlario.CID.API.Shared
{
    /// <summary>
    ///     Represents the id of an instrument; two ids with the same text are equal.
    /// </summary>
    public class InstrumentId
    {
        private readonly string _id;

        public InstrumentId(string id)
        {
            _id = id;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return _id;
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
            return obj.GetType() == GetType() && string.Equals(_id, ((InstrumentId) obj)._id);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            return _id != null ? _id.GetHashCode() : 0;
        }
    }
}
