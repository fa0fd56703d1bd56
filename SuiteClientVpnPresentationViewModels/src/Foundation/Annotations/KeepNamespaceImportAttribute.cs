/*
 * An attribute, applied any number of times to a class or struct, that records a type to keep its
 * namespace import in use; being conditional on DEBUG, its uses compile only where that symbol is
 * defined.
 */
#nullable enable
#pragma warning disable 8618

using System;
using System.Diagnostics;

namespace Foundation.Annotations {
    /// <summary>Documents a namespace import.</summary>
    [Conditional("DEBUG"), AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple=true)]
    internal sealed class KeepNamespaceImportAttribute : Attribute {
        private readonly Type namespaceType;

        /// <summary>Keeps a namespace import.</summary>
        public KeepNamespaceImportAttribute(Type namespaceType) {
            // The type itself is only stored and read back.
            this.namespaceType = namespaceType;
        }

        /// <summary>Gets the namespace type.</summary>
        public Type NamespaceType {
            get { return this.namespaceType; }
        }
    }
}
