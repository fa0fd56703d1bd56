/*
 * Defines an internal attribute whose constructor calls ModuleInitializer.Initialize each time an
 * instance is built.
 */
using System;
using System.Dynamic;

#pragma warning disable CS9113

namespace Microsoft.CodeAnalysis
{
    internal sealed class EmbeddedAttribute : Attribute
    {
        public EmbeddedAttribute()
        {
            ModuleSupport.ModuleInitializer.Initialize();
        }
    }
}
