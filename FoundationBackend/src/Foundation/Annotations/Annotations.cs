/*
 * Declares four internal attributes that carry either a single type or nothing at all, and nothing
 * here reads them. Two of them are marked Conditional("DEBUG"), so the compiler keeps their
 * applications only in builds where DEBUG is defined.
 */
namespace Foundation.Annotations
{
    using System;
    using System.Diagnostics;

    /// <summary>
    /// AllowMultiple lets one class or assembly list several forced types.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = true)]
    internal sealed class ForceAssemblyReferenceAttribute : Attribute
    {
        private readonly Type _forcedType;

        public ForceAssemblyReferenceAttribute(Type forcedType)
        {
            _forcedType = forcedType;

            Check(ForcedType);
        }

        public Type ForcedType
        {
            get { return _forcedType; }
        }

        internal static void Check(Type dummy)
        {
        }
    }

    /// <summary>
    /// Unlike the attribute above, this one can be placed on structs as well as classes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct,
        AllowMultiple = true)]
    [Conditional("DEBUG")]
    internal sealed class KeepNamespaceImportAttribute : Attribute
    {
        private readonly Type _namespaceType;

        public KeepNamespaceImportAttribute(Type namespaceType)
        {
            _namespaceType = namespaceType;
        }

        public Type NamespaceType
        {
            get { return _namespaceType; }
        }
    }

    /// <summary>
    /// It has no members, so placing it on a parameter is its whole meaning.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    internal sealed class ValidatedNotNullAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    [Conditional("DEBUG")]
    internal sealed class InstanceInitializerAttribute : Attribute
    {
    }
}
