using System;

namespace Foundation.Annotations
{
    /// <summary>
    /// Force reference of an assembly no matter the program type
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class, AllowMultiple = true)]
    internal sealed class ForceAssemblyReferenceAttribute : Attribute
    {
        private readonly Type _forcedType;

        public ForceAssemblyReferenceAttribute(Type forcedType)
        {
            // Only for compilation purpose!
            _forcedType = forcedType;
            // Calling an empty method with the stored type keeps the constructor argument in use;
            // the call has no runtime effect.
            KeepType(ForcedType);
        }

        public Type ForcedType
        {
            get
            {
                return this._forcedType;
            }
        }

        /// <summary>
        /// Intentionally empty: it only gives callers a place to pass a type so that type stays
        /// referenced.
        /// </summary>
        internal static void KeepType(Type dummy)
        {
        }
    }

    /// <summary>
    /// Mark a parameter as validated not to be null
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    internal sealed class ValidatedNotNullAttribute : Attribute
    {
    }

    /// <summary>
    /// Mark a static initialized method to keep track in case of debugging mode
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    [System.Diagnostics.Conditional("DEBUG")]
    internal sealed class InstanceInitializerAttribute : Attribute
    {
    }

    /// <summary>
    /// Force preserving a namespace to be still imported in final file
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = true)]
    [System.Diagnostics.Conditional("DEBUG")]
    internal sealed class KeepNamespaceImportAttribute : Attribute
    {
        /// <summary>
        /// The class carries Conditional("DEBUG"), so applications of this attribute are kept in
        /// metadata only when DEBUG is defined.
        /// </summary>
        public KeepNamespaceImportAttribute(Type namespaceType)
        {
            NamespaceType = namespaceType;
        }

        /// <summary>
        /// A random type to be referenced within the namespace we want to import again
        /// </summary>
        public Type NamespaceType { get; }
    }
}
