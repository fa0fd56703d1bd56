/*
 * Builds the drive list for a scan screen from the system drives, marking a drive selected when
 * its letter is in the saved scan locations. The handler's target decides which saved locations
 * apply. Each view model is wired to the handler when it is made, and the paired delegate unwires
 * it and cleans it up.
 */
using System.Linq;
using System.Threading.Tasks;
using Foundation.Common.Collections;
using Suite.Client.Av.Presentation.ViewModels.Tabs;
using Suite.Common.Av.Communication;

namespace Suite.Client.Av.Presentation.ViewModels
{
    internal sealed class DriveInstanceViewModelsFactory : IDriveInstanceViewModelsFactory
    {
        private readonly IDrivePathsProvider DrivePathsProvider;
        private readonly IScanSettings ScanSettings;

        public DriveInstanceViewModelsFactory(IDrivePathsProvider drivePathsProvider, IScanSettings scanSettings)
        {
            DrivePathsProvider = drivePathsProvider;
            ScanSettings = scanSettings;
        }

        public async Task<IObservableReadOnlyCollection<DriveInstanceViewModel>> Create(System.EventHandler onSelectionChanged)
        {
            // ConfigureAwait(false) lets the mapping below run on whichever thread completes the
            // drive lookup.
            IObservableReadOnlyCollection<DriveInfo> drives =
                await DrivePathsProvider.GetSystemDrivesAsync()
                    .ConfigureAwait(false);

            // onSelectionChanged must not be null, since Target is read from it. A handler bound
            // to a method of a schedule-scan view model uses ScheduleScanLocations, while any
            // other target, or a static method, uses FullScanLocations.
            if (onSelectionChanged.Target is IScheduleScanViewModel)
            {
                return drives.Select(
                    drive =>
                    {
                        var vm = new DriveInstanceViewModel(
                            drive,
                            ScanSettings.ScheduleScanLocations.Contains(drive.DriveLetter));
                        vm.SelectionChanged += onSelectionChanged;
                        return vm;
                    },
                    vm =>
                    {
                        // Undoes the subscription made when the item was created, so a dropped
                        // item no longer calls back.
                        vm.SelectionChanged -= onSelectionChanged;
                        vm.Cleanup();
                    });
            }

            return drives.Select(
                drive =>
                {
                    var vm = new DriveInstanceViewModel(
                        drive,
                        ScanSettings.FullScanLocations.Contains(drive.DriveLetter));
                    vm.SelectionChanged += onSelectionChanged;
                    return vm;
                },
                vm =>
                {
                    vm.SelectionChanged -= onSelectionChanged;
                    vm.Cleanup();
                });
        }
    }
}
