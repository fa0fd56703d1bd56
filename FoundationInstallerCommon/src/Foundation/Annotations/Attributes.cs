/*
 * Internal marker attributes with no runtime logic of their own. KeepNamespaceImport and
 * InstanceInitializer are Conditional("DEBUG"), so their applications remain only in builds that
 * define DEBUG. ValidatedNotNull and ForceAssemblyReference are always kept.
 */
using System;
using System.Diagnostics;

namespace Foundation.Annotations
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = true)]
    [Conditional("DEBUG")]
    internal sealed class KeepNamespaceImportAttribute : Attribute
    {
        public KeepNamespaceImportAttribute(Type namespaceType)
        {
            this.NamespaceType = namespaceType;
        }

        public Type NamespaceType { get; }
    }


    [AttributeUsage(AttributeTargets.Parameter)]
    internal sealed class ValidatedNotNullAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    [Conditional("DEBUG")]
    internal sealed class InstanceInitializerAttribute : Attribute
    {
        public InstanceInitializerAttribute() { }
    }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class, AllowMultiple = true)]
    internal sealed class ForceAssemblyReferenceAttribute : Attribute
    {
        public ForceAssemblyReferenceAttribute(Type forcedType)
        {
            // The local Noop call has no effect and only consumes ForcedType.
            void Noop(Type dummy) { }

            this.ForcedType = forcedType;

            Noop(this.ForcedType);
        }

        public Type ForcedType { get; }
    }
}
