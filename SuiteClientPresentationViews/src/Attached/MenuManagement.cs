/*
 * Keeps a shared set of registered menu controls in step with menu settings declared as WPF
 * attached properties. The flow matches the header settings: controls join through Register, and
 * each change callback copies the changed element's current value to every registered control.
 * SyncWith copies all four values from one element at once. Registration, unregistration, menu
 * visibility changes and syncs are traced to the class logger with each control's hash code, so
 * individual controls can be followed in the log.
 */
#region Using Directives

using System.Collections.Generic;
using System.Globalization;
using System.Windows;

using Foundation.Annotations;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using NLog;
using Suite.Client.Presentation.ViewModels.Menu;

#endregion

namespace Suite.Client.Presentation.Views.Attached;

public static class MenuManagement
{
    // Define the logger for this class.
    #region Static Fields

    private static readonly ILogger Logger;

    #endregion

    // Register the 'IMenuControls' instances, that need to be synchronized with the attached properties.
    #region Static Fields

    private static readonly HashSet<IMenuControls> Instances;

    #endregion

    static MenuManagement()
    {
        Logger = LogManager.GetCurrentClassLogger();
        // Both fields are static and shared by every caller, so a registered control receives
        // updates from any element until it is unregistered.
        Instances = [];
    }

    /// <summary>
    /// Returns false if an equal control is already registered; the trace line is written before
    /// the add, so duplicates are logged too.
    /// </summary>
    public static bool Register([Early] IMenuControls menuControls)
    {
        Check.NotNull(menuControls);
        Logger.Trace(CultureInfo.InvariantCulture, "Registering {0}: {1}", nameof(IMenuControls), menuControls.GetHashCode());
        return Instances.Add(menuControls);
    }

    public static bool Unregister([Early] IMenuControls menuControls)
    {
        Check.NotNull(menuControls);
        // Returns false when the control was not in the set; the trace is written either way.
        Logger.Trace(CultureInfo.InvariantCulture, "Unregistering {0}: {1}", nameof(IMenuControls), menuControls.GetHashCode());
        return Instances.Remove(menuControls);
    }

    #region Define Attached Properties

    #region IsMenuVisible

    public static readonly DependencyProperty IsMenuVisibleProperty = DependencyProperty.RegisterAttached(
        "IsMenuVisibleProperty",
        typeof(bool?),
        typeof(MenuManagement),
        new PropertyMetadata(default, OnIsMenuVisibleChanged)
    );

    public static void SetIsMenuVisible([Early] DependencyObject element, [Late] bool? value)
    {
        Check.NotNull(element);
        element.SetValue(IsMenuVisibleProperty, value);
    }

    [Late]
    public static bool? GetIsMenuVisible([Early] DependencyObject element)
    {
        Check.NotNull(element);
        return (bool?)element.GetValue(IsMenuVisibleProperty);
    }

    /// <summary>
    /// WPF calls this only when some element's effective IsMenuVisible changes. The trace records
    /// each registered control, d and e.NewValue, but the value applied is read back from d. A null
    /// value is skipped, so clearing the property leaves each control's last visibility in place.
    /// </summary>
    private static void OnIsMenuVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        foreach (IMenuControls menuControls in Instances)
        {
            Logger.Trace(CultureInfo.InvariantCulture, "{0}: {1}, {2}, {3}",
                nameof(OnIsMenuVisibleChanged), menuControls.GetHashCode(), d, e.NewValue);

            if (GetIsMenuVisible(d) is { } value)
            {
                menuControls.IsMenuVisible = value;
            }
        }
    }

    #endregion

    #region IsBackVisible

    /// <summary>
    /// This property is registered on MenuManagement, separately from the header property of the
    /// same name, so setting it updates only menu controls.
    /// </summary>
    public static readonly DependencyProperty IsBackVisibleProperty = DependencyProperty.RegisterAttached(
        "IsBackVisibleProperty",
        typeof(bool?),
        typeof(MenuManagement),
        new PropertyMetadata(default(bool?), OnIsBackVisibleChanged)
    );

    public static void SetIsBackVisible([Early] DependencyObject element, [Late] bool? value)
    {
        Check.NotNull(element);
        element.SetValue(IsBackVisibleProperty, value);
    }

    [Late]
    public static bool? GetIsBackVisible([Early] DependencyObject element)
    {
        Check.NotNull(element);
        return (bool?)element.GetValue(IsBackVisibleProperty);
    }

    private static void OnIsBackVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        foreach (IMenuControls menuControls in Instances)
        {
            if (GetIsBackVisible(d) is { } value)
            {
                menuControls.IsBackVisible = value;
            }
        }
    }

    #endregion

    #region IsLogoVisible

    public static readonly DependencyProperty IsLogoVisibleProperty = DependencyProperty.RegisterAttached(
        "IsLogoVisibleProperty",
        typeof(bool?),
        typeof(MenuManagement),
        new PropertyMetadata(default, OnIsLogoVisibleChanged)
    );


    public static void SetIsLogoVisible([Early] DependencyObject element, [Late] bool? value)
    {
        Check.NotNull(element);
        element.SetValue(IsLogoVisibleProperty, value);
    }

    [Late]
    public static bool? GetIsLogoVisible([Early] DependencyObject element)
    {
        Check.NotNull(element);
        return (bool?)element.GetValue(IsLogoVisibleProperty);
    }

    /// <summary>
    /// The unset default is null, which this callback skips and SyncWith reads as false.
    /// </summary>
    private static void OnIsLogoVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        foreach (IMenuControls menuControls in Instances)
        {
            if (GetIsLogoVisible(d) is { } value)
            {
                menuControls.IsLogoVisible = value;
            }
        }
    }

    #endregion

    #region BackCommand

    public static readonly DependencyProperty BackCommandProperty = DependencyProperty.RegisterAttached(
        "BackCommandProperty",
        typeof(IPresentationCommand),
        typeof(MenuManagement),
        new PropertyMetadata(default(IPresentationCommand), OnBackCommandChanged)
    );

    public static void SetBackCommand([Early] DependencyObject element, [Late] IPresentationCommand? value)
    {
        Check.NotNull(element);
        element.SetValue(BackCommandProperty, value);
    }

    [Late]
    public static IPresentationCommand? GetBackCommand([Early] DependencyObject element)
    {
        Check.NotNull(element);
        return (IPresentationCommand?)element.GetValue(BackCommandProperty);
    }

    /// <summary>
    /// A null command is skipped, so each control keeps its previous back command; only SyncWith
    /// restores DefaultBackCommand.
    /// </summary>
    private static void OnBackCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        foreach (IMenuControls menuControls in Instances)
        {
            if (GetBackCommand(d) is { } value)
            {
                menuControls.BackCommand = value;
            }
        }
    }

    #endregion

    #endregion

    /// <summary>
    /// Overwrites all four settings on every registered control from d. For example, if d sets only
    /// IsMenuVisible to true, each control ends with IsMenuVisible true, IsBackVisible and
    /// IsLogoVisible false, and its own DefaultBackCommand.
    /// </summary>
    public static void SyncWith(DependencyObject d)
    {
        Check.NotNull(d);
        foreach (IMenuControls menuControls in Instances)
        {
            Logger.Trace(CultureInfo.InvariantCulture, "{0}: {1}, {2}", nameof(SyncWith), menuControls.GetHashCode(), d);
            menuControls.IsMenuVisible = GetIsMenuVisible(d).GetValueOrDefault();
            menuControls.IsBackVisible = GetIsBackVisible(d).GetValueOrDefault();
            menuControls.IsLogoVisible = GetIsLogoVisible(d).GetValueOrDefault();
            menuControls.BackCommand = GetBackCommand(d) ?? menuControls.DefaultBackCommand;
        }
    }
}
