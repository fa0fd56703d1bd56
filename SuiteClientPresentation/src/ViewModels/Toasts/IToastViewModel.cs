/*
 * Contract for a toast view model that exposes its content view model, a tracking-key placement
 * and an error flag, each notifying when set.
 */
using System.Runtime.CompilerServices;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Tracking;

namespace Suite.Client.Presentation.ViewModels.Toasts
{
    public interface IToastViewModel : IViewModel
    {
        [NotifyPropertySet]
        IViewModel Content { get; }
        [NotifyPropertySet]
        TrackingKey Placement { get; }
        [NotifyPropertySet]
        bool IsError { get; }
    }
}
