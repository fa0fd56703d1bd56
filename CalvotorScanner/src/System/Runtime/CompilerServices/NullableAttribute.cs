/*
 * Defines an internal attribute carrying nullability flags as a byte array; both constructors call
 * ModuleInitializer.Initialize before storing the flags.
 */
using System;
using System.Dynamic;

#pragma warning disable CS9113

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableAttribute : Attribute
    {
        public readonly byte[] NullableFlags;

        /// <summary>
        /// Wraps the single byte in a one-element array, so NullableFlags always has one shape.
        /// </summary>
        public NullableAttribute(byte value)
        {
            ModuleSupport.ModuleInitializer.Initialize();
            NullableFlags = new byte[] { value };
        }
        /// <summary>
        /// Stores the caller's array reference itself, without copying its contents.
        /// </summary>
        public NullableAttribute(byte[] value)
        {
            ModuleSupport.ModuleInitializer.Initialize();
            NullableFlags = value;
        }
    }
}
