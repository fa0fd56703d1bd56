/*
 * Code-behind for a scan-summary preview control that loads its markup and exposes three text
 * labels and a command as dependency properties. Each CLR property is a thin wrapper over GetValue
 * and SetValue, so values set through bindings, styles or code all land in the same
 * dependency-property store. The control holds no logic of its own and only carries what a host
 * supplies.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Foundation.Common.Collections;

namespace Suite.Client.Av.Presentation.Views.Controls
{
    /// <summary>
    /// Interaction logic for ScanReportPreviewControl.xaml
    /// </summary>
    public partial class ScanReportPreviewControl : UserControl
    {
        /// <summary>
        /// All four registrations default to null, so an unset label reads null and an unset
        /// command reads null until the host provides one.
        /// </summary>
        public static readonly DependencyProperty LastScanOnLabelProperty = DependencyProperty.Register("LastScanOnLabel", typeof(string), typeof(ScanReportPreviewControl), new PropertyMetadata(null));
        public static readonly DependencyProperty ScannedItemsCountLabelProperty = DependencyProperty.Register("ScannedItemsCountLabel", typeof(string), typeof(ScanReportPreviewControl), new PropertyMetadata(null));
        public static readonly DependencyProperty ProcessedItemsCountLabelProperty = DependencyProperty.Register("ProcessedItemsCountLabel", typeof(string), typeof(ScanReportPreviewControl), new PropertyMetadata(null));
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(ScanReportPreviewControl), new PropertyMetadata(null));

        public ScanReportPreviewControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Holds the last-scan label text, read by the markup.
        /// </summary>
        public string LastScanOnLabel
        {
            get
            {
                return (string)GetValue(LastScanOnLabelProperty);
            }
            set
            {
                SetValue(LastScanOnLabelProperty, value);
            }
        }

        
        public string ScannedItemsCountLabel
        {
            get
            {
                return (string)GetValue(ScannedItemsCountLabelProperty);
            }
            set
            {
                SetValue(ScannedItemsCountLabelProperty, value);
            }
        }


        public string ProcessedItemsCountLabel
        {
            get
            {
                return (string)GetValue(ProcessedItemsCountLabelProperty);
            }
            set
            {
                SetValue(ProcessedItemsCountLabelProperty, value);
            }
        }

        /// <summary>
        /// The wrapper adds no logic, so code that calls SetValue on CommandProperty directly gets
        /// the same result as this setter; keeping the getter a plain cast preserves that.
        /// </summary>
        public ICommand Command
        {
            get
            {
                return (ICommand)GetValue(CommandProperty);
            }
            set
            {
                SetValue(CommandProperty, value);
            }
        }
    }
}
