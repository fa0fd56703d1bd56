using System;
using JetBrains.Annotations;

namespace Foundation.Annotations;

/// <summary>
/// This attribute lets the ILWeaving step know that this type does get used.
/// </summary>
[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class, AllowMultiple = true)]
internal sealed class ForceAssemblyReferenceAttribute : Attribute
{
    /// <summary>
    ///  Creates an instance of the <see cref="ForceAssemblyReferenceAttribute"/>.
    /// </summary>
    /// <param name="forcedType">Forced assembly reference.</param>
    public ForceAssemblyReferenceAttribute([NotNull] Type forcedType)
    {
        // ReSharper disable once UnusedParameter.Local
        void NoopHack(Type dummy) { }

        this.ForcedType = forcedType;
        // The local no-op function reads the stored type once more. The call has no effect at run
        // time and can be removed without changing behaviour.
        NoopHack(this.ForcedType);
    }

    /// <summary>
    /// Gets the forced type.
    /// </summary>
    public Type ForcedType { get; }
}
