using System;

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Indicates the nullability of the annotated element
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Event | AttributeTargets.Field | AttributeTargets.GenericParameter | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.ReturnValue, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableAttribute : Attribute
    {
        /// <summary>
        /// Contains the information about nullable state of the property
        /// </summary>
        public readonly byte[] NullableFlags;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="flag"></param>
        public NullableAttribute(byte flag)
        {
            // Single flag form: one byte stored as a one-element array, so readers always index
            // NullableFlags.
            NullableFlags = new byte[1] { flag };
        }

        /// <summary>
        /// Constructor with table of bytes
        /// </summary>
        /// <param name="flags"></param>
        public NullableAttribute(byte[] flags)
        {
            // Array form keeps the caller's array as is; a null array is not replaced.
            NullableFlags = flags;
        }
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Indicates what type of nullable allowed for the class or procedure call
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Delegate | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableContextAttribute : Attribute
    {
        /// <summary>
        /// Contains information about nullable flag
        /// </summary>
        public readonly byte Flag;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="flag"></param>
        public NullableContextAttribute(byte flag)
        {
            // Default flag for members of the annotated type or method that carry no own
            // NullableAttribute.
            Flag = flag;
        }
    }
}
