using System.ComponentModel;
using Foundation.Sdk.Composition;

namespace Foundation.Sdk.Presentation.ViewModels
{
    /// <summary>
    /// A view model: notifies property changes and sets, and is cleaned up when its view goes away.
    /// </summary>
    public interface IViewModel : ICleanableComponent, INotifyPropertyChanged, INotifyPropertySet
    {
    }
}
