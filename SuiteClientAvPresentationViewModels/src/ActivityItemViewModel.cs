using System;
using Foundation.Annotations;
using Foundation.Sdk.Presentation.Composition;
using Foundation.Sdk.Presentation.ViewModels;
using Suite.Common.Av.Activity;

namespace Suite.Client.Av.Presentation.ViewModels
{
    /// <summary>
    /// One entry of the activity list, as the service reported it.
    /// </summary>
    [NonComposable]
    internal sealed class ActivityItemViewModel : ViewModel, IActivityItemViewModel
    {
        private readonly ActivityItem _item;

        public ActivityItemViewModel(ActivityItem item)
        {
            _item = Check.NotNull(item, nameof(item));
        }

        public string Name => _item.Name;

        /// <summary>
        /// The enum goes to the view as its member name, so renaming an ActivityType member changes
        /// the text shown.
        /// </summary>
        public string ActivityType => _item.ActivityType.ToString();

        public DateTimeOffset TimeStamp => _item.Timestamp;
    }
}
