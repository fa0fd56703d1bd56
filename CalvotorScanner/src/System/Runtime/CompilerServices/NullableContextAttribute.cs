/*
 * Defines an internal attribute holding one nullability flag byte for a class, struct, method,
 * interface or delegate, calling ModuleInitializer.Initialize before storing it; it is neither
 * repeatable nor inherited.
 */
using System;
using System.Dynamic;

#pragma warning disable CS9113

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Delegate, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableContextAttribute : Attribute
    {
        public readonly byte Flag;

        public NullableContextAttribute(byte value)
        {
            ModuleSupport.ModuleInitializer.Initialize();
            Flag = value;
        }
    }
}
