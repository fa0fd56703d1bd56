/*
 * Declares internal marker attributes that hold at most one Type and no behavior. Two of them are
 * conditional on DEBUG, so they are compiled into a target only when that symbol is defined.
 */
#pragma warning disable
using System;
using System.Diagnostics;

namespace Foundation.Annotations
{
    /// <summary>
    /// AllowMultiple lets one assembly or class name several types, one per attribute instance.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class, AllowMultiple = true)]
    internal sealed class ForceAssemblyReferenceAttribute : Attribute
    {
        private readonly Type forcedType;

        public ForceAssemblyReferenceAttribute(Type forcedType)
        {
            this.forcedType = forcedType;
            // KeepReference has an empty body, so this call only uses the type value it is handed.
            KeepReference(ForcedType);
        }

        public Type ForcedType
        {
            get
            {
                return forcedType;
            }
        }

        internal static void KeepReference(Type dummy)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    [Conditional("DEBUG")]
    internal sealed class InstanceInitializerAttribute : Attribute
    {
    }

    /// <summary>
    /// Several instances may be applied to one class or struct, each holding one type.
    /// </summary>
    [Conditional("DEBUG")]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = true)]
    internal sealed class KeepNamespaceImportAttribute : Attribute
    {
        private readonly Type namespaceType;

        public KeepNamespaceImportAttribute(Type namespaceType)
        {
            this.namespaceType = namespaceType;
        }

        public Type NamespaceType
        {
            get
            {
                return namespaceType;
            }
        }
    }

    /// <summary>
    /// This has no members, so only its presence on a parameter carries meaning.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    internal sealed class ValidatedNotNullAttribute : Attribute
    {
    }
}
