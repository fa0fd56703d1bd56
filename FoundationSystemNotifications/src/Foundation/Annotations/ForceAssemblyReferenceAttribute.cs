/*
 * Attribute that can be placed several times on an assembly or class; it stores the given Type and
 * passes it to an empty static method.
 */
using System;

namespace Foundation.Annotations
{
  [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class, AllowMultiple = true)]
  internal sealed class ForceAssemblyReferenceAttribute : Attribute
  {
    private readonly Type _forcedType;

    public ForceAssemblyReferenceAttribute(Type forcedType)
    {
      _forcedType = forcedType;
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
}
