using System;
using System.Diagnostics;

namespace Foundation.Annotations
{
    /// <summary>Forces the build of an assembly, even when the assembly isn't directly referenced by the current project.</summary>
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class, AllowMultiple = true)]
    internal sealed class ForceAssemblyReferenceAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ForceAssemblyReferenceAttribute"/> class.
        /// </summary>
        /// <param name="forcedType">Type that is forced into being build.</param>
        public ForceAssemblyReferenceAttribute(Type forcedType)
        {
            // This attribute has no Conditional mark, so it stays in metadata in every build,
            // unlike the two below. The typeof argument ties this assembly to the one that
            // declares the type. The empty call after it does nothing at run time.
            ForcedType = forcedType;

            // NOTE: To avoid warnings about the property being not used we use a dummy method.
            UsePropertyAsMethod(ForcedType);
        }

        /// <summary>
        /// Gets the type that is forced into build.
        /// It can be used to provide additional contextual information or missleading.
        /// </summary>
        /// <value>Type that is forced into build. See additional remarks.</value>
        public Type ForcedType { get; }

        /// <summary>
        /// Dummy method that consumes a value so that it is seen as used.
        /// </summary>
        /// <param name="dummy">Value that is consumed.</param>
        internal static void UsePropertyAsMethod(Type dummy)
        {
        }
    }

    /// <summary>
    /// Allows to artificially resolve false positive problems about a properies not being used.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    [Conditional(conditionString: "DEBUG")]
    internal sealed class InstanceInitializerAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InstanceInitializerAttribute"/> class.
        /// </summary>
        public InstanceInitializerAttribute()
        {
        }
    }

    /// <summary>
    /// Keeps a namespace import, even when all classes of the namespace are not used.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = true)]
    [Conditional(conditionString: "DEBUG")]
    internal sealed class KeepNamespaceImportAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="KeepNamespaceImportAttribute"/> class.
        /// </summary>
        /// <param name="namespaceType">namespace that should be imported.</param>
        public KeepNamespaceImportAttribute(Type namespaceType)
        {
            // Because the class is Conditional on DEBUG, the compiler emits uses of this attribute
            // only in DEBUG builds. Release metadata never holds a NamespaceType.
            NamespaceType = namespaceType;
        }

        /// <summary>
        /// Gets the type within the namespace containing classes that should be kept referenced.
        /// </summary>
        /// <value>Type within the namespace containing classes that should be kept referenced.</value>
        public Type NamespaceType { get; }
    }

    /// <summary>
    /// Indicates that a parameter has been validated as not being null.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    internal sealed class ValidatedNotNullAttribute : Attribute
    {
    }
}
