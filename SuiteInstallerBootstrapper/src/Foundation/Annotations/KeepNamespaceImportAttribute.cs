/*
 * Repeatable attribute for classes and structs that stores the Type passed to it in NamespaceType;
 * because of Conditional("DEBUG") its uses reach metadata only where DEBUG is defined.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace Foundation.Annotations
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = true)]
    [SuppressMessage("ReSharper", "AllowMultipleAttributesOfTheSameType")]
    [Conditional("DEBUG")]
    internal sealed class KeepNamespaceImportAttribute : Attribute
    {
        public KeepNamespaceImportAttribute(Type namespaceType)
        {
            NamespaceType = namespaceType;
        }

        public Type NamespaceType { get; }
    }
}
