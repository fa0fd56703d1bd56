/*
 * Holds one drive as a selectable item: the label and letter are copied from the DriveInfo once,
 * at construction, and only the selection can change afterwards, with each change announced
 * through SelectionChanged.
 */
using System;
using Foundation.Common;
using Foundation.Sdk.Presentation.Composition;
using Foundation.Sdk.Presentation.ViewModels;
using Suite.Common.Av.Communication;

namespace Suite.Client.Av.Presentation.ViewModels
{
    [NonComposable]
    internal sealed class DriveInstanceViewModel : ViewModel, IDriveInstanceViewModel
    {
        private readonly string HardwareDriveId;
        private readonly string HardDriveName;

        private bool SelectedFlag;

        public DriveInstanceViewModel(DriveInfo driveInfo, bool isSelected)
        {
            HardDriveName = driveInfo.VolumeLabel;
            HardwareDriveId = driveInfo.DriveLetter;
            SelectedFlag = isSelected;
        }

        public event EventHandler SelectionChanged;

        public string DriveLabel => HardDriveName;

        public string DriveLetter => HardwareDriveId;

        public bool IsSelected
        {
            get => SelectedFlag;
            set
            {
                SetProperty(ref SelectedFlag, value);
                // Raised on every assignment, even when the value is unchanged, and only after
                // SetProperty has stored it, so handlers read the new selection.
                SelectionChanged.SafeInvoke(this, EventArgs.Empty);
            }
        }
    }
}
