/*
 * Marker attribute for methods; because of Conditional("DEBUG"), uses of it are kept only in DEBUG
 * builds.
 */
using System;
using System.Diagnostics;

namespace Foundation.Annotations
{
  [Conditional("DEBUG")]
  [AttributeUsage(AttributeTargets.Method)]
  internal sealed class InstanceInitializerAttribute : Attribute
  {
  }
}
