using System;

namespace Garlario.MAP.Common.Units.Guards
{
    /// <summary>
    ///     Raises the exception of a failed assertion; used by <see cref="PreCondition"/>.
    /// </summary>
    internal static class AssertionHandler
    {
        /// <summary>
        ///     Throws the exception created by <paramref name="exceptionFactory"/> when <paramref name="condition"/> is false.
        ///     The factory is called only on failure.
        /// </summary>
        public static void AssertTrue(bool condition, [NotNull] Func<Exception> exceptionFactory)
        {
            if (!condition)
            {
                throw exceptionFactory();
            }
        }
    }
}
