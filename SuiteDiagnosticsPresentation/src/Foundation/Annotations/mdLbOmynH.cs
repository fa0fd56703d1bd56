/*
 * Declares four internal marker attributes with no behavior of their own. Two of them take a Type
 * argument and expose it through a read-only property. The other two are marked
 * Conditional("DEBUG"), so the compiler keeps their uses only where the DEBUG symbol is defined.
 */
namespace Foundation.Annotations
{
    using System;
    [AttributeUsage(AttributeTargets.Parameter)]
    internal sealed class ValidatedNotNullAttribute : Attribute
    {
        public ValidatedNotNullAttribute()
        {
        }
    }
    [AttributeUsage(AttributeTargets.Method)]
    [System.Diagnostics.Conditional("DEBUG")]
    internal sealed class InstanceInitializerAttribute : Attribute
    {
        public InstanceInitializerAttribute()
        {
        }
    }
    /// <summary>
    /// AllowMultiple lets one assembly or class carry several of these, one per type given.
    /// </summary>
    [AttributeUsage(System.AttributeTargets.Assembly | System.AttributeTargets.Class, AllowMultiple = true)]
    internal sealed class ForceAssemblyReferenceAttribute : Attribute
    {
        private readonly Type _forcedType;
        public ForceAssemblyReferenceAttribute(Type forcedType)
        {
            this._forcedType = forcedType;
            // Reads the type back through ForcedType and hands it to KeepReference, whose body is
            // empty.
            KeepReference(ForcedType);
        }
        public Type ForcedType
        {
            get
            {
                return _forcedType;
            }
        }
        internal static void KeepReference(Type dummy)
        {
        }
    }
    [AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Struct, AllowMultiple = true)]
    [System.Diagnostics.Conditional("DEBUG")]
    internal sealed class KeepNamespaceImportAttribute : Attribute
    {
        private readonly Type _namespaceType;
        public KeepNamespaceImportAttribute(Type namespaceType)
        {
            _namespaceType = namespaceType;
        }
        public Type NamespaceType
        {
            get
            {
                return _namespaceType;
            }
        }
    }
}
