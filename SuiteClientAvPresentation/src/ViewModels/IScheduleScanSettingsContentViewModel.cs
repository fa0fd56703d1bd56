/*
 * Schedule settings content: term options, a settable selected option, and a settable TimeSpan
 * SelectedTime, both bindable two-way.
 */
using System.Collections.Generic;
using Foundation.Sdk.Presentation.ViewModels;
using System;

namespace Suite.Client.Av.Presentation.ViewModels
{
    public interface IScheduleScanSettingsContentViewModel : IViewModel
    {
        IEnumerable<IScheduleTermViewModel> Options { get; }

        IScheduleTermViewModel SelectedOption { get; set; }

        TimeSpan SelectedTime { get; set; }
    }
}
