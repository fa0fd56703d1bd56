/*
 * Internal attribute in the Microsoft.CodeAnalysis namespace whose only constructor work is
 * calling ModuleHooks.Initialize.
 */
using System;
using System.Runtime.CompilerServices;

#pragma warning disable
namespace Microsoft.CodeAnalysis
{
    internal sealed class EmbeddedAttribute : Attribute
    {
        public EmbeddedAttribute()
        {
            Foundation.Composition.Internal.ModuleHooks.Initialize();
        }
    }
}
