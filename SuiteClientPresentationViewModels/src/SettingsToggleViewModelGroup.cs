/*
 * Pairs a feature name with a collection of settings toggle view models, checking both with
 * Check.NotEmpty in the constructor and exposing them through read-only properties.
 */
using System.Collections.Generic;
using Foundation.Annotations;
using Foundation.Sdk.Presentation.ViewModels;

namespace Suite.Client.Presentation.ViewModels
{
    internal sealed class SettingsToggleViewModelGroup : ViewModel, ISettingsToggleViewModelGroup
    {
        private readonly string mFeature;
        private readonly IReadOnlyCollection<ISettingsToggleViewModel> mItems;

        public SettingsToggleViewModelGroup(string feature, IReadOnlyCollection<ISettingsToggleViewModel> items)
        {
            Check.NotEmpty(feature, nameof (feature));
            Check.NotEmpty(items, nameof (items));
            this.mFeature = feature;
            // The collection reference is kept as passed, not copied, so later changes made
            // through the caller's object show up in Items.
            this.mItems = items;
        }

        public string Feature => this.mFeature;

        [Child]
        public IReadOnlyCollection<ISettingsToggleViewModel> Items => this.mItems;
    }
}
