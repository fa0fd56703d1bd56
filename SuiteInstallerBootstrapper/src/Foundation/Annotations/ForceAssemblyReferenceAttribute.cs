/*
 * Attribute, repeatable on classes and assemblies, that stores the Type passed to its constructor
 * in ForcedType.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Foundation.Annotations
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = true)]
    [SuppressMessage("ReSharper", "AllowMultipleAttributesOfTheSameType")]
    internal sealed class ForceAssemblyReferenceAttribute : Attribute
    {
        public ForceAssemblyReferenceAttribute(Type forcedType)
        {
            void Noop(Type dummy)
            {
            }

            ForcedType = forcedType;

            // Noop has an empty body, so this call has no effect beyond using the value.
            Noop(ForcedType);
        }

        public Type ForcedType { get; }
    }
}
