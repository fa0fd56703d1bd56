/*
 * Scan type selection page. It has the available OnDemandScanType values, a settable current
 * ScanType, an IsScanEnabled flag, and run and back commands. It also holds an observable list of
 * custom scan locations and a command to add one.
 */
using System.Collections.Generic;
using Foundation.Common.Collections;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Suite.Client.Presentation.ViewModels;
using Suite.Common.Av;

namespace Suite.Client.Av.Presentation.ViewModels
{
    public interface IScanTypeViewModel : INavigationPageViewModel
    {
        OnDemandScanType ScanType { get; set; }

        bool IsScanEnabled { get; }

        IPresentationCommand BackCommand { get; }

        IPresentationCommand RunScanCommand { get; }

        IEnumerable<OnDemandScanType> ScanTypes { get; }

        IObservableReadOnlyCollection<ICustomScanLocationItemViewModel> CustomScanLocations { get; }

        IPresentationCommand AddCustomScanLocationCommand { get; }
    }
}
