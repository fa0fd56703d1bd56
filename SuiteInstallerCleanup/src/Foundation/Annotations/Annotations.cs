/*
 * Defines marker attributes with no behaviour of their own. Two are marked Conditional("DEBUG"),
 * so their uses are dropped when DEBUG is not defined. ForceAssemblyReferenceAttribute stores a
 * Type, which ties the assembly that uses it to the assembly of that type.
 */
using System;
using System.Diagnostics;

namespace Foundation.Annotations
{
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class, AllowMultiple = true)]
    internal sealed class ForceAssemblyReferenceAttribute : Attribute
    {
        public ForceAssemblyReferenceAttribute(Type forcedType)
        {
            // An empty local function; passing ForcedType to it only uses the value.
            void Noop(Type dummy) { }

            ForcedType = forcedType;
            Noop(ForcedType);
        }

        public Type ForcedType { get; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    [Conditional("DEBUG")]
    internal sealed class InstanceInitializerAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = true)]
    [Conditional("DEBUG")]
    internal sealed class KeepNamespaceImportAttribute : Attribute
    {
        public KeepNamespaceImportAttribute(Type namespaceType)
        {
            NamespaceType = namespaceType;
        }
        public Type NamespaceType { get; }
    }

    /// <summary>
    /// Code analysis recognizes this attribute by name and then treats the marked parameter as
    /// already checked for null.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    internal sealed class ValidatedNotNullAttribute : Attribute
    {
    }
}
