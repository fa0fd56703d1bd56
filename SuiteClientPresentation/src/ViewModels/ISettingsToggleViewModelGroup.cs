/*
 * Groups settings toggles under one Feature name. Items is a plain IReadOnlyCollection, unlike the
 * observable ToggleGroups collection in ISettingsViewModel that holds these groups.
 */
using System.Collections.Generic;
using Foundation.Sdk.Presentation.ViewModels;

namespace Suite.Client.Presentation.ViewModels
{
    public interface ISettingsToggleViewModelGroup : IViewModel
    {
        string Feature { get; }

        IReadOnlyCollection<ISettingsToggleViewModel> Items { get; }
    }
}
