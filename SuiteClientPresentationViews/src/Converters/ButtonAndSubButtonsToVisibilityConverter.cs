using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Suite.Client.Presentation.Views.Controls;

namespace Suite.Client.Presentation.Views.Converters;

/// <summary>
///     Returns visible if the button is visible and has sub buttons, or if any sub button is active.
/// </summary>
public class ButtonAndSubButtonsToVisibilityConverter
    : IMultiValueConverter
{ 
    /// <inheritdoc />
    public object Convert (
        object[] values,
        Type targetType,
        object parameter,
        CultureInfo culture
        )
    {
        if (values == null)
            return Visibility.Collapsed;

        // Slot 0 may be unset or null before its source resolves; the result is then
        // collapsed.
        if (values[0] is not bool buttonVisible)
            return Visibility.Collapsed;
        if (values[1] is not IEnumerable<MenuSubButton> subButtons)
            return Visibility.Collapsed;

        // && binds tighter than ||. An active sub-button shows the group even when the button
        // itself is hidden, e.g. hidden + [inactive, active] gives Visible.
        var result = buttonVisible && subButtons.Any () || subButtons.Any (model => model.IsActive)
            ? Visibility.Visible : Visibility.Collapsed;
        return result;
    }

    /// <inheritdoc />
    public object[] ConvertBack (
        object value,
        Type[] targetTypes,
        object parameter,
        CultureInfo culture
        )
    {
        throw new NotSupportedException ();
    }
}
