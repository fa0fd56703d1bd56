using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Suite.Client.Av.Presentation.ViewModels;

namespace Suite.Client.Av.Presentation.Views.Converters
{
    /// <summary>
    /// An <see cref="IValueConverter"/> converting a <see cref="IDriveInstanceViewModel"/> to a formatted <see cref="string"/>.
    /// </summary>
    [ValueConversion(typeof(IDriveInstanceViewModel), typeof(string))]
    public class DriveInstanceToStringConverter : IValueConverter
    {
        #region <IValueConverter implementation>
        /// <inheritdoc />
        /// <remarks>expects a <see cref="IDriveInstanceViewModel"/> and creates a formatted <see cref="string"/> out of it.</remarks>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is IDriveInstanceViewModel viewModel))
                return DependencyProperty.UnsetValue;

            // Trims the slashes at the ends. For example, "E:\" becomes "E:".
            string driveLetter = viewModel.DriveLetter.Trim('\\', '/');

            // A null or empty label is shown as "[No Name]". For example, label "Backup" and
            // letter "E:\" give "Backup (E:)".
            return $"{(string.IsNullOrEmpty(viewModel.DriveLabel) ? "[No Name]" : viewModel.DriveLabel)} ({driveLetter})";
        }

        /// <remarks>Not supported.</remarks>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
