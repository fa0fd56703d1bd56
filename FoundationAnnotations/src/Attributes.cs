using System;

namespace Foundation.Annotations
{
    /// <summary>The value is never null.</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.GenericParameter)]
    public sealed class NotNullAttribute : Attribute
    {
    }

    /// <summary>The value may be null.</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.GenericParameter)]
    public sealed class CanBeNullAttribute : Attribute
    {
    }
}

namespace Foundation.Annotations
{
    /// <summary>The element is used through reflection or a container, not by a direct call.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class UsedImplicitlyAttribute : Attribute
    {
        public UsedImplicitlyAttribute()
            : this(ImplicitUseExportScope.Declared, ImplicitUseTargetFlags.Default)
        {
        }

        public UsedImplicitlyAttribute(ImplicitUseTargetFlags targetFlags)
            : this(ImplicitUseExportScope.Declared, targetFlags)
        {
        }

        public UsedImplicitlyAttribute(ImplicitUseExportScope exportScope, ImplicitUseTargetFlags targetFlags)
        {
            ExportScope = exportScope;
            TargetFlags = targetFlags;
        }

        public ImplicitUseExportScope ExportScope { get; }

        public ImplicitUseTargetFlags TargetFlags { get; }
    }

    /// <summary>Which elements an implicit use covers.</summary>
    [Flags]
    public enum ImplicitUseTargetFlags
    {
        Default = Itself,
        Itself = 1,
        Members = 2,
        WithMembers = Itself | Members,
    }

    /// <summary>Whether an implicit use reaches beyond the declaring assembly.</summary>
    public enum ImplicitUseExportScope
    {
        Declared = 0,
        Any = 1,
    }

    /// <summary>The items of the collection or task result may be null.</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Delegate | AttributeTargets.Field)]
    public sealed class ItemCanBeNullAttribute : Attribute
    {
    }
}
