using System;
using System.Diagnostics;

namespace Foundation.Annotations
{
    /// <summary>
    ///     Marks an artificial class, like a bootstrap class, as needed by a specified type.
    /// </summary>
    /// <remarks>
    ///     <para>
    ///         Related product code that accesses the marked artificial class may not be found by the compiler,
    ///         as the compiler has problems discovering some namespace imports specified by the artificial class,
    ///         when unnecessary imports are eliminated by the compiler automatically.
    ///     </para>
    ///     <para>
    ///         In this case, the cleanup tool doesn't report un-resolvable namespaces as breakages as well.
    ///         This is the key point.
    ///     </para>
    ///     <para>
    ///         Specifically speaking, just don't import these namespaces if they are already imported in the artificial class.
    ///     </para>
    /// </remarks>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = true)]
    [Conditional("DEBUG")]
    internal sealed class KeepNamespaceImportAttribute : Attribute
    {
        /// <summary>
        /// Because the class carries Conditional("DEBUG"), uses of this attribute are compiled in
        /// only when DEBUG is defined. Builds without DEBUG carry no NamespaceType on the marked
        /// types.
        /// </summary>
        public KeepNamespaceImportAttribute([NotNull] Type namespaceType)
        {
            NamespaceType = namespaceType;
        }

        /// <summary>
        /// Kept as a Type so the namespace is named through a compile-checked type reference rather
        /// than a string.
        /// </summary>
        public Type NamespaceType { get; }
    }
}
