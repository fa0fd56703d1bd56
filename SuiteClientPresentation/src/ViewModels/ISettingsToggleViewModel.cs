/*
 * One settings toggle: a TrackingKey for the action, the feature name, a caption and a
 * description, a settable IsToggled state, and IViewModel content.
 */
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.ViewModels.Tracking;

namespace Suite.Client.Presentation.ViewModels
{
    public interface ISettingsToggleViewModel : IViewModel
    {
        TrackingKey ActionKey { get; }

        string Feature { get; }

        string Caption { get; }

        string Description { get; }

        bool IsToggled { get; set; }

        IViewModel Content { get; }
    }
}
