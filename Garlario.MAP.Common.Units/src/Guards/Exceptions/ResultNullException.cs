namespace Garlario.MAP.Common.Units.Guards.Exceptions
{
    /// <summary>
    /// This exception reports a method result that violates a null condition.
    /// </summary>
    public class ResultNullException : ResultException
    {
        /// <summary>
        /// The message may be null, which falls back to the default Exception message.
        /// </summary>
        internal ResultNullException([CanBeNull] string message)
            : base(message)
        {
        }

        /// <summary>
        /// Parameterless form for callers with no detail to report.
        /// </summary>
        internal ResultNullException()
        {
        }
    }
}
