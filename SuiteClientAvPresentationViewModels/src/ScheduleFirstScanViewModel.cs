using System.Linq;
using Foundation.Sdk.Presentation.Composition;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Tracking;
using System.Collections.Generic;
using System;

namespace Suite.Client.Av.Presentation.ViewModels
{
    /// <summary>
    /// ScheduleFirstScanViewModel.
    /// </summary>
    internal sealed class ScheduleFirstScanViewModel : ViewModel, IScheduleFirstScanViewModel
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public ScheduleFirstScanViewModel()
        {
            // Populate the list with all our hardcoded values that
            // we accept for the first time scheduling experience
            this.options = CreateScheduleFirstScanOptionsList().ToList();
            // ToList makes the options concrete, so the same instances are kept. Enumerating the
            // iterator again would create new view models. The iterator always yields three
            // entries, so First cannot throw, and the first entry becomes the default selection.
            this.selectedOption = this.options.First();
        }

        /// <summary>
        /// A list of options for which time should first be scanned at.
        /// </summary>
        public IEnumerable<IScheduleTermViewModel> Options => this.options;

        /// <summary>
        /// The option that's currently selected.
        /// </summary>
        public IScheduleTermViewModel SelectedOption
        {
            get => this.selectedOption;
            set => this.SetProperty(ref this.selectedOption, value);
        }

        /// <summary>
        /// Callback for when this view model is being cleaned up.
        /// </summary>
        protected override void OnCleanup()
        {
            // This view model created the option view models and owns them, so it cleans up each
            // one.
            this.options.ForEach((item) =>
            {
                item.Cleanup();
            });
        }

        /// <summary>
        /// Creates a new list containing all our hardcoded options
        /// that the user can pick.
        /// </summary>
        /// <returns>The list of options.</returns>
        private static IEnumerable<IScheduleTermViewModel> CreateScheduleFirstScanOptionsList()
        {
            // The yield order sets both the display order and the default selection. The boolean
            // argument is true only for this first entry.
            yield return new ScheduleTermViewModel(nameof(Strings.SchedulerPage_Later_Option), TrackingKeys.ScheduleFirstScanOptions.Later, TimeSpan.FromDays(1), true);
            yield return new ScheduleTermViewModel(nameof(Strings.SchedulerPage_3Days_Option), TrackingKeys.ScheduleFirstScanOptions.ThreeDays, TimeSpan.FromDays(3), false);
            yield return new ScheduleTermViewModel(nameof(Strings.SchedulerPage_1Week_Option), TrackingKeys.ScheduleFirstScanOptions.OneWeek, TimeSpan.FromDays(7), false);
        }

        /// <summary>
        /// The list of schedule options that's presented to the user.
        /// </summary>
        private readonly List<IScheduleTermViewModel> options;

        /// <summary>
        /// The schedule option that's currently selected
        /// </summary>
        private IScheduleTermViewModel selectedOption;
    }
}
