using System;

namespace Foundation.Sdk.Presentation.ViewModels
{
    /// <summary>
    /// Marks a view-model property whose assignments are announced through PropertySet.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class NotifyPropertySetAttribute : Attribute
    {
    }
}
