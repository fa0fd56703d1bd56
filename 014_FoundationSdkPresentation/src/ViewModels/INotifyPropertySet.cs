using System;

namespace Foundation.Sdk.Presentation.ViewModels
{
    /// <summary>
    /// Raised whenever a property is assigned, even with its current value.
    /// </summary>
    public interface INotifyPropertySet
    {
        event EventHandler<PropertySetEventArgs> PropertySet;
    }
}
