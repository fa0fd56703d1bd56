/*
 * Internal NullableAttribute that stores nullability flags as a byte array, allowed once per
 * class, event, field, generic parameter, parameter, property or return value.
 */
using System;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Event | AttributeTargets.Field | AttributeTargets.GenericParameter | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.ReturnValue, AllowMultiple = false, Inherited = false)]
    internal sealed partial class NullableAttribute : Attribute
    {
        /// <summary>
        /// Wraps the single byte in a one-element array, so both constructors store the flags as an
        /// array; for example, 2 becomes {2}.
        /// </summary>
        public NullableAttribute(byte b)
        {
            RuntimeSupport.ModuleInitializer.Initialize();
            NullableFlags = new byte[1] { b };
        }

        /// <summary>
        /// Keeps a reference to the caller's array as given, without copying it.
        /// </summary>
        public NullableAttribute(byte[] b)
        {
            RuntimeSupport.ModuleInitializer.Initialize();
            NullableFlags = b;
        }
    }
}
