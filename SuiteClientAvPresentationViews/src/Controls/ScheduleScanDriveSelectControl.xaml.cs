/*
 * Code-behind for a drive picker that keeps a select-all checkbox and each drive's IsSelected flag
 * in step. Checking or unchecking the box writes the same flag to every drive in Drives, and a
 * drive change unchecks the box once no drive is selected.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Foundation.Common.Collections;
using Foundation.Common.Instrumentation;

using Suite.Client.Av.Presentation.ViewModels;
using Suite.Client.Av.Presentation.ViewModels.Tabs;

namespace Suite.Client.Av.Presentation.Views.Controls
{
	[Foundation.Sdk.Presentation.Composition.DataTemplate(typeof(IFullScanViewModel))]
	public partial class ScheduleScanDriveSelectControl
	{
		public static readonly DependencyProperty DrivesProperty = DependencyProperty.Register("Drives", typeof(IObservableReadOnlyCollection<IDriveInstanceViewModel>), typeof(ScheduleScanDriveSelectControl), new PropertyMetadata(null));

		public ScheduleScanDriveSelectControl()
		{
			InitializeComponent();
		}

		public IObservableReadOnlyCollection<IDriveInstanceViewModel> Drives
		{
			get
			{
				return (IObservableReadOnlyCollection<IDriveInstanceViewModel>)GetValue(DrivesProperty);
			}
			set
			{
				SetValue(DrivesProperty, value);
			}
		}


        private void OnSelectAllDrivesChecked(object sender, RoutedEventArgs e)
        {
            // Drives must be set before this handler runs; a null collection makes the loop throw.
            foreach (IDriveInstanceViewModel drive in Drives)
            {
                drive.IsSelected = true;
            }
        }

        private void OnSelectAllDrivesUnchecked(object sender, RoutedEventArgs e)
        {
            foreach (IDriveInstanceViewModel drive in Drives)
            {
                drive.IsSelected = false;
            }
        }

        private void DriveSelected(object sender, RoutedEventArgs e)
        {
            // Only clears the box when nothing is selected; selecting every drive one by one does
            // not check it.
            if (!Drives.Any(x => x.IsSelected))
                SelectAll.IsChecked = false;
        }
	}
}
