/*
 * Projects each menu button view model in a bound collection into a MenuSubButton, so a view can
 * render the buttons as sub buttons. Convert copies each view model's values at the moment it runs
 * into a new list, so later changes reach the list only if the binding runs Convert again.
 * Converting back is not supported.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Foundation.Common.Collections;
using Foundation.Sdk.Presentation.Converters;
using Suite.Client.Presentation.Views.Controls;
using Suite.Client.Presentation.ViewModels.Menu;

namespace Suite.Client.Presentation.Views.Converters;

/// <summary>
///     Returns sub buttons built from menu button view models.
/// </summary>
[ValueConversion(typeof(IObservableReadOnlyCollection<IMenuButtonViewModel>), typeof(IEnumerable<MenuSubButton>))]
public class ButtonViewToMenuSubButtonConverter
    : IValueConverter
{
    /// <inheritdoc />
    public object Convert (
        object value,
        Type targetType,
        object parameter,
        CultureInfo culture
        )
    {
        // Any other input, including null, yields UnsetValue so the binding falls back to its
        // default instead of showing an empty list.
        if (value is not IObservableReadOnlyCollection<IMenuButtonViewModel> collection)
            return DependencyProperty.UnsetValue;

        // The hover and active icons both take ActiveIconKey, and RequiresAttention drives
        // IsMarked. IsVisible maps to Visible or Collapsed, never Hidden, so a hidden sub button
        // takes no layout space.
        var buttons = collection
            .Select (
                vm => new MenuSubButton
                {
                    Title = vm.Description,
                    ToolTip = vm.Description,
                    Command = PresentationCommandConverter.Convert (vm.Command),
                    IsActive = vm.IsActive,
                    IsMarked = vm.RequiresAttention,
                    IsEnabled = vm.IsEnabled,
                    IconKey = vm.IconKey, 
                    HoverIconKey = vm.ActiveIconKey,
                    ActiveIconKey = vm.ActiveIconKey,
                    Visibility = vm.IsVisible
                        ? Visibility.Visible
                        : Visibility.Collapsed,
                    DisabledToolTip = vm.DisabledTooltip,
                }).ToList ();
        return buttons;
    }
    
    /// <inheritdoc />
    public object ConvertBack (
        object value,
        Type targetType,
        object parameter,
        CultureInfo culture
        )
    {       
        throw new NotSupportedException ();
    }
}
