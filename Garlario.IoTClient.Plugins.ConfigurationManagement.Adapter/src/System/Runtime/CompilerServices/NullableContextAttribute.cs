namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method |
        AttributeTargets.Interface | AttributeTargets.Delegate, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableContextAttribute : Attribute
    {
        /// <summary>
        /// Flag specifies value of 1 or 2 for non-nullable or nullable, respectively.
        /// </summary>
        public readonly byte Flag;

        /// <summary>
        /// This sets the default nullability for members inside the type or method that do not
        /// carry their own NullableAttribute.
        /// </summary>
        public NullableContextAttribute(byte flag)
        {
            Flag = flag;
        }
    }
}
