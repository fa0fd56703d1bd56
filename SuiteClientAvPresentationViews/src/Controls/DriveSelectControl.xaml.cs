/*
 * Code-behind for a WPF control that loads its markup and exposes a drive collection as a bindable
 * dependency property. It holds no logic of its own, so any per-drive behaviour lives in the drive
 * view models.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

using Foundation.Common.Collections;
using Foundation.Common.Instrumentation;

using Suite.Client.Av.Presentation.ViewModels;
using Suite.Client.Av.Presentation.ViewModels.Tabs;

namespace Suite.Client.Av.Presentation.Views.Controls
{
    [Foundation.Sdk.Presentation.Composition.DataTemplate(typeof(IFullScanViewModel))]
    public partial class DriveSelectControl
    {
        /// <summary>
        /// Registered with a null default, so Drives reads null until a value is set or bound.
        /// </summary>
        public static readonly DependencyProperty DrivesProperty = DependencyProperty.Register("Drives", typeof(IObservableReadOnlyCollection<IDriveInstanceViewModel>), typeof(DriveSelectControl), new PropertyMetadata(null));

        public DriveSelectControl()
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
    }
}
