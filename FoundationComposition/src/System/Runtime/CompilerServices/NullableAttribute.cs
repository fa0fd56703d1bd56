/*
 * Internal nullable-metadata attribute that keeps its flags as a byte array; both constructors
 * call the module hook before storing the flags.
 */
using System;
using System.Runtime.CompilerServices;

#pragma warning disable
namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableAttribute : Attribute
    {
        /// <summary>
        /// The single-byte form wraps the value in a one-element array, so NullableFlags is always
        /// an array.
        /// </summary>
        public NullableAttribute(byte e)
        {
            Foundation.Composition.Internal.ModuleHooks.Initialize();
            this.NullableFlags = new byte[]
            {
                e
            };
        }

        public NullableAttribute(byte[] e)
        {
            Foundation.Composition.Internal.ModuleHooks.Initialize();
            // The array reference is stored as given, with no copy.
            this.NullableFlags = e;
        }

        /// <summary>
        /// readonly fixes the reference only, so the array's elements remain writable.
        /// </summary>
        public readonly byte[] NullableFlags;
    }
}
