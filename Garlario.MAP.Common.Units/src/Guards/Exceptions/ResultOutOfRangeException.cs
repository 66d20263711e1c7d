namespace Garlario.MAP.Common.Units.Guards.Exceptions
{
    /// <summary>
    /// This exception reports a method result that is out of the given range.
    /// </summary>
    public class ResultOutOfRangeException : ResultException
    {
        /// <summary>
        /// The method's result 
        /// </summary>
        [CanBeNull]
        public object ActualValue
        {
            // Read-only outside the class; set once from the constructor.
            get;
            // Kept private so the reported value cannot change after the exception is raised.
            private set;
        }

        /// <summary>
        /// The actual value may be null when the out-of-range result itself was null.
        /// </summary>
        internal ResultOutOfRangeException([CanBeNull] object actualValue, [CanBeNull] string message)
            : base(message)
        {
            ActualValue = actualValue;
        }
    }
}
