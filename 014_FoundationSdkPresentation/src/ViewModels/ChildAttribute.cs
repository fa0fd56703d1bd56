using System;

namespace Foundation.Sdk.Presentation.ViewModels
{
    /// <summary>
    /// Marks a property holding a child view model, or a collection of them, that the owning view
    /// model cleans up together with itself.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ChildAttribute : Attribute
    {
    }
}
