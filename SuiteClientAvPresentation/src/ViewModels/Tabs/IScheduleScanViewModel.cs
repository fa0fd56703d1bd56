/*
 * Declares the schedule-scan tab contract: a view model with a scan-type choice and a list of
 * drive view models, plus property change notification.
 */
using System.ComponentModel;
using Foundation.Common.Collections;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.ViewModels;
using Suite.Client.Presentation.ViewModels.Menu;

namespace Suite.Client.Av.Presentation.ViewModels.Tabs
{
    public interface IScheduleScanViewModel : ITabItemViewModel, IViewModel, ICleanableComponent, INotifyPropertyChanged, INotifyPropertySet
    {
        /// <summary>
        /// Being a bool, this choice covers only two scan types.
        /// </summary>
        bool SelectedScanType { get; set; }

        /// <summary>
        /// Getter only, so callers cannot replace the list through this interface.
        /// </summary>
        IObservableReadOnlyCollection<IDriveInstanceViewModel> DriveEntityList { get; }
    }
}
