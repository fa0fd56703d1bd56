using System;
using JetBrains.Annotations;

namespace Foundation.Annotations;

/// <summary>
/// Indicates the targeted value is not <see langword="null"/>.
/// </summary>
[AttributeUsage(AttributeTargets.Parameter)]
internal sealed class ValidatedNotNullAttribute : Attribute { }
