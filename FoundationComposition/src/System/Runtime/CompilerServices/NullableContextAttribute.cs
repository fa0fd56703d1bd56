/*
 * Internal attribute that holds one byte flag for a class, struct, method, interface or delegate;
 * its constructor runs the module hook and then stores the byte.
 */
using System;
using System.Runtime.CompilerServices;

#pragma warning disable
namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// The usage flags allow at most one instance per target and keep it from being inherited.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Delegate, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableContextAttribute : Attribute
    {
        public NullableContextAttribute(byte e)
        {
            Foundation.Composition.Internal.ModuleHooks.Initialize();
            this.Flag = e;
        }

        public readonly byte Flag;
    }
}
