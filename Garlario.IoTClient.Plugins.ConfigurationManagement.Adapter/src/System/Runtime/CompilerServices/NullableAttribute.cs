/*
 * Internal attribute holding nullability flags as a byte array. One constructor wraps a single
 * flag in a one-element array.
 */
namespace System.Runtime.CompilerServices {
    [AttributeUsage(AttributeTargets.Class |
        AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event |
        AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter,
        AllowMultiple = false,
        Inherited = false)]
    internal sealed class NullableAttribute : Attribute
    {
        // Attribute instances are cached and reused in reflection.So, avoid mutating state.
        public readonly byte[] NullableFlags;

        public NullableAttribute(byte flag)
        {
            NullableFlags = new byte[] { flag };
        }

        /// <summary>
        /// The given array reference is stored as is, so later changes by the caller show through.
        /// </summary>
        public NullableAttribute(byte[] flags)
        {
            NullableFlags = flags;
        }
    }
}
