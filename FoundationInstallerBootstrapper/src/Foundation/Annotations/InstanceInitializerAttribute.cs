using System;
using System.Diagnostics;
using JetBrains.Annotations;

namespace Foundation.Annotations;

/// <summary>
/// Development only attribute indicating a method is an instance initializer and its arguments are validated.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
[Conditional("DEBUG")]
internal sealed class InstanceInitializerAttribute : Attribute { }
