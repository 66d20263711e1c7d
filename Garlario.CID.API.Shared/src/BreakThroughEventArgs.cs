using System;
using Garlario.CID.API.Shared.Configuration;

namespace Garlario.CID.API.Shared
{
    /// <summary>
    ///     Represents the data which is passed as <see cref="EventArgs" /> when a break through is detected.
    /// </summary>
    public class BreakThroughEventArgs : EventArgs
    {
        /// <summary>
        /// Carries the reference and current positions of a detected break through, together with
        /// the id as a string.
        /// </summary>
        public BreakThroughEventArgs(double referencePosition, double currentPosition, AvailableID id)
        {
            ReferencePosition = referencePosition;
            CurrentPosition = currentPosition;
            // The explicit cast converts the configuration id to its string form, so consumers
            // never need the configuration type.
            Id = (string) id;
        }

        /// <summary>
        ///     Gets the reference position.
        /// </summary>
        public double ReferencePosition { get; }

        /// <summary>
        ///     Gets the current position.
        /// </summary>
        public double CurrentPosition { get; }

        /// <summary>
        ///     Gets the identifier.
        /// </summary>
        public string Id { get; }
    }
}
