/*
 * Marker attribute with no data that can be placed only on parameters.
 */
using System;

namespace Foundation.Annotations
{
  [AttributeUsage(AttributeTargets.Parameter)]
  internal sealed class ValidatedNotNullAttribute : Attribute
  {
  }
}
