namespace Garlario.MAP.Common.Units.Guards.Exceptions
{
    /// <summary>
    /// This exception reports a method result that violates a not-null condition.
    /// </summary>
    public class ResultNotNullException : ResultException
    {
        /// <summary>
        /// Only a parameterless constructor exists, so this exception always carries the default
        /// message.
        /// </summary>
        internal ResultNotNullException()
        {
        }
    }
}
