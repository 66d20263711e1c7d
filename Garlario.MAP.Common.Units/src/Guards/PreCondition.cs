using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Garlario.MAP.Common.Units.Guards
{
    /// <summary>
    ///     This class is used in order to validate method arguments for common preconditions.
    ///     The pre-condition validation failure will cause a <see cref="ArgumentException"/> or <see cref="ArgumentNullException"/> to be thrown.
    /// </summary>
    /// <remarks>
    ///     This class is inspired by <see href="http://codecontracts.codeplex.com/">Microsoft Code Contracts</see>.
    /// </remarks>
    [DebuggerStepThrough]
    public static class PreCondition
    {
        /// <summary>
        ///     Throws an <see cref="ArgumentOutOfRangeException"/> if the argument is not in a given range.<br />
        ///     Note that the lower and upper bound are exclusive.
        /// </summary>
        /// <typeparam name="T">The type of the arguments to validate.</typeparam>
        /// <param name="lower">The lower bound (exclusive) to check against.</param>
        /// <param name="upper">The upper bound (exclusive) to check against.</param>
        /// <param name="arg">The argument to validate.</param>
        /// <param name="name">The argument name that will be used in the exception in case of validation failure.</param>
        public static void AssertInRange<T>(T lower, T upper, T arg, [CanBeNull] string name)
            where T : struct, IComparable<T>
        {
            // The lower bound is checked first, so a value that fails both bounds reports only the
            // lower one.
            AssertionHandler.AssertTrue(arg.CompareTo(lower) > 0,
                                        () =>
                                        new ArgumentOutOfRangeException(
                                            name,
                                            arg,
                                            $"Argument(name = [{name ?? string.Empty}]) has the value(arg = [{arg}]) and must be " +
                                            $"greater than (lower = [{lower}]), but it is equals or less than (lower = [{lower}]).")
                                       );
            // Both bounds are exclusive: with lower 0 and upper 10, only 1 through 9 pass for
            // integers.
            AssertionHandler.AssertTrue(arg.CompareTo(upper) < 0,
                                        () =>
                                        new ArgumentOutOfRangeException(
                                            name,
                                            arg,
                                            $"Argument(name = [{name ?? string.Empty}]) has the value(arg = [{arg}]) and must be " +
                                            $"lower than (upper = [{upper}]), but it is equals or less than (upper = [{upper}]).")
                                       );
        }

        /// <summary>
        ///     Throws an <see cref="ArgumentException"/> if the argument is less or equal to the given boundary.<br />
        ///     Note that the lower boundary is exclusive.
        /// </summary>
        /// <typeparam name="T">The type of the arguments to validate.</typeparam>
        /// <param name="lower">The lower bound (exclusive) to check against.</param>
        /// <param name="arg">The argument to validate.</param>
        /// <param name="name">The argument name that will be used in the exception in case of validation failure.</param>
        public static void AssertGreaterThan<T>(T lower, T arg, [CanBeNull] string name)
            where T : struct, IComparable<T>
        {
            // Unlike AssertInRange, this raises a plain ArgumentException rather than
            // ArgumentOutOfRangeException, so callers catching the range type will not see it.
            AssertionHandler.AssertTrue(arg.CompareTo(lower) > 0,
                                        () =>
                                        new ArgumentException(
                                            $"Argument(name = [{name ?? string.Empty}]) has the value(arg = [{arg}]) and must be " +
                                            $"greater than(lower = [{lower}]), but it is equals or less than(lower = [{lower}]).",
                                            name)
                                       );
        }

        /// <summary>
        ///     Throws an <see cref="ArgumentException"/> if the argument is less than the given boundary.
        /// </summary>
        /// <typeparam name="T">The type of the arguments to validate.</typeparam>
        /// <param name="lower">The inclusive lower bound to check against.</param>
        /// <param name="arg">The argument to validate.</param>
        /// <param name="name">The argument name that will be used in the exception in case of validation failure.</param>
        public static void AssertGreaterThanOrEqualTo<T>(T lower, T arg, [CanBeNull] string name)
            where T : struct, IComparable<T>
        {
            // Equality with the bound passes: with lower 0, an argument of 0 is accepted.
            AssertionHandler.AssertTrue(arg.CompareTo(lower) >= 0,
                                        () =>
                                        new ArgumentException(
                                            $"Argument(name = [{name ?? string.Empty}]) has the value(arg = [{arg}]) and must be " +
                                            $"greater or equal to (lower = [{lower}]), but it is less than(lower = [{lower}]).",
                                            name)
                                       );
        }

        /// <summary>
        ///     Throws an <see cref="ArgumentException"/> if the argument is Infinity or NaN.
        /// </summary>
        /// <param name="arg">The argument to validate.</param>
        /// <param name="name">The argument name that will be used in the exception in case of validation failure.</param>
        public static void AssertNotInfinityOrNaN(double arg, [CanBeNull] string name)
        {
            // Infinity is tested before NaN, so the message names which of the two was hit; finite
            // values pass both checks.
            AssertionHandler.AssertTrue(!double.IsInfinity(arg),
                                        () =>
                                        new ArgumentException("Values must not be Infinity.", name)
                                       );
            // NaN must be tested with IsNaN because NaN compares unequal to everything, including
            // itself.
            AssertionHandler.AssertTrue(!double.IsNaN(arg),
                                        () =>
                                        new ArgumentException("Values must not be Nan.", name)
                                       );
        }

        /// <summary>
        ///     Throws an <see cref="ArgumentNullException"/> when the given string is <c>null</c> or empty or contains only white spaces.
        /// </summary>
        /// <param name="arg">The string argument to validate. This can be <c>null</c>.</param>
        /// <param name="name">The argument name that will be used in the exception in case of validation failure.</param>
        public static void AssertNotNullOrWhiteSpace([CanBeNull] [ValidatedNotNull] string arg, [CanBeNull] string name)
        {
            // Empty and whitespace-only strings are reported as ArgumentNullException, the same as
            // null, so the exception type does not tell them apart.
            if (string.IsNullOrWhiteSpace(arg))
            {
                throw new ArgumentNullException(name);
            }
        }

        /// <summary>
        ///     Throws an <see cref="ArgumentNullException"/> when the given string is <c>null</c> or empty.
        /// </summary>
        /// <param name="arg">The string argument to validate. This can be <c>null</c>.</param>
        /// <param name="name">The argument name that will be used in the exception in case of validation failure.</param>
        public static void AssertNotNullOrEmpty([CanBeNull] [ValidatedNotNull] string arg, [CanBeNull] string name)
        {
            // Whitespace-only strings pass here; only null and the empty string are rejected.
            if (string.IsNullOrEmpty(arg))
            {
                throw new ArgumentNullException(name);
            }
        }

        /// <summary>
        ///     Throws an <see cref="ArgumentNullException"/> when the given collection is <c>null</c> or empty.
        /// </summary>
        /// <param name="arg">The collection argument to validate. This can be <c>null</c>.</param>
        /// <param name="name">The argument name that will be used in the exception in case of validation failure.</param>
        public static void AssertNotNullOrEmpty<T>([CanBeNull] [ValidatedNotNull] IEnumerable<T> arg, [CanBeNull] string name)
        {
            // The null test must come first because IsEmpty itself throws on null with its own
            // parameter name.
            if (arg == null || IsEmpty(arg))
            {
                throw new ArgumentNullException(name);
            }
        }

        /// <summary>
        ///     Throws an <see cref="ArgumentNullException"/> when the given object is <c>null</c>.
        /// </summary>
        /// <param name="arg">The object argument to validate. This can be <c>null</c>.</param>
        /// <param name="name">The argument name that will be used in the exception in case of validation failure.</param>
        public static void AssertNotNull([CanBeNull] [ValidatedNotNull] object arg, [CanBeNull] string name)
        {
            // A boxed value type is never null here, so value-type arguments always pass.
            if (arg == null)
            {
                throw new ArgumentNullException(name);
            }
        }

        /// <summary>
        ///     Throws an <see cref="ArgumentNullException"/> when the given object is <c>null</c>.
        /// </summary>
        /// <param name="arg">The object argument to validate. This can be <c>null</c>.</param>
        /// <param name="name">The argument name that will be used in the exception in case of validation failure.</param>
        public static void AssertNotNull<T>([CanBeNull] [ValidatedNotNull] T arg, [CanBeNull] string name)
        {
            // ReferenceEquals keeps the generic check from calling an overloaded == operator; for
            // value types T it is always false.
            if (ReferenceEquals(arg, null))
            {
                throw new ArgumentNullException(name);
            }
        }

        /// <summary>
        ///     Throws an <see cref="ArgumentNullException"/> when the given object is <c>null</c>.
        /// </summary>
        /// <param name="arg">The object argument to validate. This can be <c>null</c>.</param>
        /// <param name="name">The argument name that will be used in the exception in case of validation failure.</param>
        /// <param name="errorString">The error string containing details about the null argument.</param>
        public static void AssertNotNull([CanBeNull] [ValidatedNotNull] object arg, [CanBeNull] string name, [CanBeNull] string errorString)
        {
            if (arg == null)
            {
                // A null message is replaced by an empty one so the exception always carries a
                // string message.
                throw new ArgumentNullException(name, errorString ?? string.Empty);
            }
        }

        /// <summary>
        ///     Throws an <see cref="ArgumentNullException"/> when the given object is <c>null</c>.
        /// </summary>
        /// <param name="arg">The object argument to validate. This can be <c>null</c>.</param>
        /// <param name="name">The argument name that will be used in the exception in case of validation failure.</param>
        /// <param name="errorString">The error string containing details about the null argument.</param>
        public static void AssertNotNull<T>([CanBeNull] [ValidatedNotNull] T arg, [CanBeNull] string name, [CanBeNull] string errorString)
        {
            // Same rule as the overload above: unboxed value types can never fail this check.
            if (ReferenceEquals(arg, null))
            {
                throw new ArgumentNullException(name, errorString ?? string.Empty);
            }
        }

        /// <summary>
        ///     Throws an <see cref="ArgumentException"/> when the specified condition was not true.
        /// </summary>
        /// <param name="condition">The condition that must be met.</param>
        /// <param name="errorString">The error string containing details about the conditional check that was not successful.</param>
        public static void AssertTrue(bool condition, [CanBeNull] string errorString)
        {
            // ReSharper disable once ExplicitCallerInfoArgument
            AssertionHandler.AssertTrue(condition, () => new ArgumentException(errorString ?? "An argument with an invalid value has been specified."));
        }

        /// <summary>
        ///     Throws an <see cref="ArgumentException"/> when the specified condition was not true.
        /// </summary>
        /// <param name="condition">The condition that must be met.</param>
        /// <param name="name">The name of the parameter for which the condition was not met.</param>
        /// <param name="errorString">The error string containing details about the conditional check that was not successful.</param>
        public static void AssertTrue(bool condition, [CanBeNull] string name, [CanBeNull] string errorString)
        {
            // ReSharper disable once ExplicitCallerInfoArgument
            AssertionHandler.AssertTrue(condition, () => new ArgumentException(errorString ?? "An argument with an invalid value has been specified.", name ?? string.Empty));
        }

        /// <summary>
        ///     Throws the given exception when the specified condition was not true.
        /// </summary>
        /// <param name="condition">The condition that must be met.</param>
        /// <param name="exception">The exception that has to be thrown, if <paramref name="condition" /> is not true.</param>
        public static void AssertTrue(bool condition, [CanBeNull] Exception exception)
        {
            // ReSharper disable once ExplicitCallerInfoArgument
            AssertionHandler.AssertTrue(condition, () => exception);
        }

        /// <summary>
        ///     Asserts that a given collection of type <see cref="T"/> does not contain null items.
        /// </summary>
        /// <remarks>
        ///     Note that this is not a deep check. If, for example, you pass a list containing <see cref="IEnumerable"/>
        ///     with null elements, the Assert will not find them.
        ///     A valid container that is e.g. an empty array will also be consided valid.
        /// </remarks>
        /// <param name="arg">The argument to be validated</param>
        /// <param name="name">The name to be used in the <see cref="ArgumentNullException"/></param>
        public static void AssertItemNotNull<T>([CanBeNull] IEnumerable<T> arg, [CanBeNull] string name) where T : class
        {
            // A null collection fails here too and is reported as ArgumentNullException under the
            // same name; an empty collection passes.
            AssertionHandler.AssertTrue(arg != null && !ContainsNullItem(arg),
                                        () => new ArgumentNullException(name));
        }

        // Some infrastructure
        public static bool IsEmpty<T>(
            [NotNull] IEnumerable<T> arg)
        {
            // Guards the public entry point, since the method is also callable outside
            // AssertNotNullOrEmpty.
            AssertNotNull(arg, nameof(arg));

            // Non-generic ICollection is tried first so arrays and legacy collections answer from
            // Count without enumeration.
            if (arg is ICollection c)
            {
                return c.Count == 0;
            }

            // Generic collections also answer from Count without enumerating.
            if (arg is ICollection<T> gc)
            {
                return gc.Count == 0;
            }

            // Other sequences are enumerated to at most one element; a single-pass sequence will
            // have consumed that element.
            return !arg.Any();
        }

        /// <summary>
        /// Enumerates until the first null item, so a sequence without nulls is read fully.
        /// </summary>
        public static bool ContainsNullItem<T>(
            [ItemNotNull] IEnumerable<T> arg) where T : class
        {
            AssertNotNull(arg, nameof(arg));
            // Only top-level items are tested; nulls inside nested sequences are not found.
            return arg.Any(item => item == null);
        }
    }

    /// <summary>
    ///     Attribute to signal that a method result is being validated for not being null.
    ///     See <see cref="PreCondition.AssertNotNull(object,System.String,System.String)"/> for details.
    /// </summary>
    /// <remarks>
    ///     Thanks to Fody <seealso href="https://github.com/Fody/Validar"/>
    /// </remarks>
    [AttributeUsage(AttributeTargets.Parameter, Inherited = false)]
    public sealed class ValidatedNotNullAttribute : Attribute
    {
    }
}
