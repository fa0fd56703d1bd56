/*
 * Maps an on-demand scan type to the visibility of a shutdown checkbox: Quick and USB scans show
 * it, while Full and Custom hide it. Conversion runs one way only.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Suite.Common.Av;

namespace Suite.Client.Av.Presentation.Views.Converters
{
    [ValueConversion(typeof(OnDemandScanType), typeof(Visibility))]
    public class ShutdownCheckboxVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-OnDemandScanType value falls through to the else branch and hides the
            // checkbox instead of throwing.
            if (value is OnDemandScanType)
            {
                OnDemandScanType scanType = (OnDemandScanType)value;

                switch (scanType)
                {
                    case OnDemandScanType.Quick:
                    case OnDemandScanType.USB:
                        return Visibility.Visible;
                    case OnDemandScanType.Full:
                    case OnDemandScanType.Custom:
                        return Visibility.Collapsed;

                    // A scan type not listed here hides the checkbox, so showing it for a new
                    // type means adding a case.
                    default:
                        return Visibility.Collapsed;
                }
            }
            else
            {
                return Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Throws because a visibility cannot map back to one scan type, so bindings using this
            // converter must be one-way.
            throw new NotSupportedException();
        }
    }
}
