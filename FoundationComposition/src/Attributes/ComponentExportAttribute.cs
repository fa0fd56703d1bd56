using System;
using Foundation.Annotations;

namespace Foundation.Composition
{
    /// <summary>Marks a composition component added under the given type. Nothing reads it at run time.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class ComponentExportAttribute : Attribute
    {
        public ComponentExportAttribute(Type componentType)
        {
            ComponentType = Check.NotNull(componentType, nameof(componentType));
        }

        public Type ComponentType { get; }
    }
}
