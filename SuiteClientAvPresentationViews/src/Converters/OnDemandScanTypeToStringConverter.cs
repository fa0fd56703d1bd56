/*
 * Turns an OnDemandScanType into the label shown for that scan, taking the Quick, Full and Custom
 * labels from localized resources and the USB label from a fixed string; only one-way conversion
 * is offered.
 */
using Suite.Client.Localization.Properties.Aura;
using Suite.Common.Av;
using System;
using System.Globalization;
using System.Windows.Data;

namespace Suite.Client.Av.Presentation.Views.Converters
{
    [ValueConversion(typeof(OnDemandScanType), typeof(string))]
    class OnDemandScanTypeToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not an OnDemandScanType, including null, skips the switch and
            // yields an empty string instead of throwing.
            if (value is OnDemandScanType)
            {
                OnDemandScanType requestedScanType = (OnDemandScanType) value;
                switch (requestedScanType)
                {
                    case OnDemandScanType.Quick:
                        return Resources.Security_Scanning_ScanType_QuickScan;
                    case OnDemandScanType.Full:
                        return Resources.Security_Scanning_ScanType_FullScan;
                    case OnDemandScanType.Custom:
                        return Resources.Security_Scanning_ScanType_CustomScan;
                    case OnDemandScanType.USB:
                        // This label is a literal, so it stays the same whatever culture is passed
                        // in.
                        return "USB Scan";
                    default:
                        // An enum value outside the four handled members, such as an integer cast
                        // to the enum, throws rather than producing a blank label.
                        throw new ArgumentOutOfRangeException("value", value, null);
                }
            }
            else
            {
                return string.Empty;
            }
            
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
