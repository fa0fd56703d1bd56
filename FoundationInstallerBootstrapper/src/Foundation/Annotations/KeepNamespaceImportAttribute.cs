using System;
using System.Diagnostics;

namespace Foundation.Annotations;

/// <summary>
/// Development only attribute instructing the namespace import cleaner not
/// to delete the namespace import.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = true)]
[Conditional("DEBUG")]
internal sealed class KeepNamespaceImportAttribute : Attribute
{
    /// <summary>
    /// Instantiate a <see cref="KeepNamespaceImportAttribute"/> for the namespace containing the <paramref name="namespaceType"/>.
    /// </summary>
    /// <param name="namespaceType">Type identifying the namespace.</param>
    public KeepNamespaceImportAttribute(Type namespaceType) =>
        NamespaceType = namespaceType;

    /// <summary>
    /// Gets the namespace type for the namespace to keep the import of.
    /// </summary>
    public Type NamespaceType { get; }
}
