/*
 * Internal NullableContextAttribute that records one nullability flag byte, applied once to a
 * class, delegate, interface, method or struct.
 */
using System;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Delegate | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
    internal sealed partial class NullableContextAttribute : Attribute
    {
        public NullableContextAttribute(byte b)
        {
            RuntimeSupport.ModuleInitializer.Initialize();
            Flag = b;
        }
    }
}
