/*
 * Internal marker attribute whose constructor makes the module initializer call.
 */
using System;

namespace Microsoft.CodeAnalysis
{
    internal sealed class EmbeddedAttribute : Attribute
    {
        public EmbeddedAttribute()
        {
            RuntimeSupport.ModuleInitializer.Initialize();
        }
    }
}
