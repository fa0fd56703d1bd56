/*
 * Same option-and-selection shape as the pause view model: schedule term options plus a settable
 * SelectedOption.
 */
using System.Collections.Generic;
using Foundation.Sdk.Presentation.ViewModels;

namespace Suite.Client.Av.Presentation.ViewModels
{
    public interface IScheduleFirstScanViewModel : IViewModel
    {
        IEnumerable<IScheduleTermViewModel> Options { get; }

        IScheduleTermViewModel SelectedOption { get; set; }
    }
}
