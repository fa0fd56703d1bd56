/*
 * Attribute that can be repeated on classes and structs, recording a Type exposed as
 * NamespaceType; because of Conditional("DEBUG"), uses are kept only in DEBUG builds.
 */
using System;
using System.Diagnostics;

namespace Foundation.Annotations
{
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = true)]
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
      get
      {
        return _namespaceType;
      }
    }
  }
}
