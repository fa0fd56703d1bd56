/*
 * Offers a set of schedule term options and a settable SelectedOption that the view binds two-way.
 */
using System.Collections.Generic;
using Foundation.Sdk.Presentation.ViewModels;

namespace Suite.Client.Av.Presentation.ViewModels
{
    public interface IPauseDeviceProtectionViewModel : IViewModel
    {
        IEnumerable<IScheduleTermViewModel> Options { get; }

        IScheduleTermViewModel SelectedOption { get; set; }
    }
}
