/*
 * A one-way WPF value converter that picks a logo from the application resources. It compares the
 * Guid of a software info view model with three known codes, and each code maps to its own
 * resource key.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Suite.Installer.Bootstrapper.Presentation.ViewModels;
using Suite.Installer.Bootstrapper.Services.IncompatibleSoftware;
using Suite.Identity;

namespace Suite.Installer.Bootstrapper.Presentation.Views;

internal sealed class SoftwareToLogoConverter : IValueConverter
{
    /// <summary>
    /// If the value is not an ISoftwareInfoViewModel, or its Guid matches none of the three codes,
    /// the result is DependencyProperty.UnsetValue, so the binding falls back to its FallbackValue
    /// or default. The cases are checked in order, and the first match wins.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
        value is ISoftwareInfoViewModel software
            ? software.Guid switch
            {
                var guid when guid == Defs.AuraUpgradeCode => Application.Current.Resources["AuraLogo"],
                var guid when guid == Defs.DravofenUpgradeCode => Application.Current.Resources["DravofenLogo"],
                var guid when guid == LegacyDravofenDetector.Guid => Application.Current.Resources["LegacyDravofenLogo"],
                _ => DependencyProperty.UnsetValue
            }
            : DependencyProperty.UnsetValue;

    /// <summary>
    /// Converting back is not supported and throws.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
