using System;

namespace Garlario.MAP.Common.Units.Guards.Exceptions
{
    /// <summary>
    /// Base class for all <see cref="Exception"/> classes that report an invalid method result.
    /// </summary>
    public class ResultException : Exception
    {
        /// <summary>
        /// Constructors are internal, so only this assembly can raise these result exceptions,
        /// while callers can still catch them.
        /// </summary>
        internal ResultException([CanBeNull] string message)
            : base(message)
        {
        }

        /// <summary>
        /// Parameterless form leaves the default Exception message.
        /// </summary>
        internal ResultException()
        {
        }
    }
}
