/*
 * Keeps a shared set of registered header controls in step with header settings declared as WPF
 * attached properties on any element. Controls join and leave the set through Register and
 * Unregister. When one of the seven attached values changes on an element, its change callback
 * copies that element's current value to every registered control. SyncWith instead copies all
 * seven values from one element at once, turning unset flags into false and a missing back command
 * into each control's default. The only state is the static set, so every caller and element
 * shares the same registered controls.
 */
#region Using Directives

using System.Collections.Generic;
using System.Windows;

using Foundation.Annotations;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Suite.Client.Presentation.ViewModels.Header;

#endregion

namespace Suite.Client.Presentation.Views.Attached;

public static class HeaderManagement
{
    // Register the 'IHeaderControls' instances, that need to be syncronized with the attached properties.
    #region Static Fields

    private static readonly HashSet<IHeaderControls> Instances;

    #endregion

    static HeaderManagement()
    {
        // The set starts empty and is static, so a change on any element reaches every control in
        // it. It holds each control by reference until Unregister is called. Every callback
        // enumerates the set, so a control's setters must not call Register or Unregister while
        // that loop runs, or the enumeration throws InvalidOperationException.
        Instances = [];
    }

    /// <summary>
    /// Returns false when the set already holds an equal control, so registering twice adds nothing
    /// and one Unregister removes it. Registering pushes no current values; call SyncWith to bring
    /// a new control up to date.
    /// </summary>
    public static bool Register([Early] IHeaderControls headerControls)
    {
        Check.NotNull(headerControls);
        return Instances.Add(headerControls);
    }

    /// <summary>
    /// Returns false when the control was not registered; once removed it gets no further change or
    /// SyncWith updates.
    /// </summary>
    public static bool Unregister([Early] IHeaderControls headerControls)
    {
        Check.NotNull(headerControls);
        return Instances.Remove(headerControls);
    }

    #region Define Attached Properties

    #region Title

    /// <summary>
    /// With no value set, GetTitle returns null, which the change callback ignores but SyncWith
    /// passes on.
    /// </summary>
    public static readonly DependencyProperty TitleProperty = DependencyProperty.RegisterAttached(
        "TitleProperty",
        typeof(string),
        typeof(HeaderManagement),
        new PropertyMetadata(default, OnTitleChanged)
    );

    public static void SetTitle([Early] DependencyObject element, [Late] string value)
    {
        Check.NotNull(element);
        element.SetValue(TitleProperty, value);
    }

    [Late]
    public static string GetTitle([Early] DependencyObject element)
    {
        Check.NotNull(element);
        return (string?)element.GetValue(TitleProperty);
    }

    /// <summary>
    /// WPF calls this only when an element's effective Title changes. The value is read back from d
    /// rather than taken from e, then written to every registered control, whichever element
    /// changed. A null value is skipped, so clearing Title leaves each control's old title until
    /// SyncWith runs.
    /// </summary>
    private static void OnTitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        foreach (IHeaderControls headerControls in Instances)
        {
            if (GetTitle(d) is {} value)
            {
                headerControls.Title = value;
            }
        }
    }

    #endregion

    #region IsLogoVisible

    /// <summary>
    /// The flags use bool? so an unset or cleared value differs from false: the callbacks skip
    /// null, while SyncWith reads it as false.
    /// </summary>
    public static readonly DependencyProperty IsLogoVisibleProperty = DependencyProperty.RegisterAttached(
        "IsLogoVisibleProperty",
        typeof(bool?),
        typeof(HeaderManagement),
        new PropertyMetadata(default(bool?), OnIsLogoVisibleChanged)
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
    /// For example, SetIsLogoVisible(view, true) sets IsLogoVisible to true on every registered
    /// control; a later SetIsLogoVisible(view, null) fires this callback but changes nothing, so
    /// true stays.
    /// </summary>
    private static void OnIsLogoVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        foreach (IHeaderControls headerControls in Instances)
        {
            if (GetIsLogoVisible(d) is {} value)
            {
                headerControls.IsLogoVisible = value;
            }
        }
    }

    #endregion

    #region IsHidden

    public static readonly DependencyProperty IsHiddenProperty = DependencyProperty.RegisterAttached(
        "IsHiddenProperty",
        typeof(bool?),
        typeof(HeaderManagement),
        new PropertyMetadata(default(bool?), OnIsHiddenChanged)
    );

    public static void SetIsHidden([Early] DependencyObject element, [Late] bool? value)
    {
        Check.NotNull(element);
        element.SetValue(IsHiddenProperty, value);
    }

    [Late]
    public static bool? GetIsHidden([Early] DependencyObject element)
    {
        Check.NotNull(element);
        return (bool?)element.GetValue(IsHiddenProperty);
    }

    private static void OnIsHiddenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        foreach (IHeaderControls headerControls in Instances)
        {
            if (GetIsHidden(d) is {} value)
            {
                headerControls.IsHidden = value;
            }
        }
    }

    #endregion

    #region IsOverlay

    public static readonly DependencyProperty IsOverlayProperty = DependencyProperty.RegisterAttached(
        "IsOverlayProperty",
        typeof(bool?),
        typeof(HeaderManagement),
        new PropertyMetadata(default(bool?), OnIsOverlayChanged)
    );

    public static void SetIsOverlay([Early] DependencyObject element, [Late] bool? value)
    {
        Check.NotNull(element);
        element.SetValue(IsOverlayProperty, value);
    }

    [Late]
    public static bool? GetIsOverlay([Early] DependencyObject element)
    {
        Check.NotNull(element);
        return (bool?)element.GetValue(IsOverlayProperty);
    }

    private static void OnIsOverlayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        foreach (IHeaderControls headerControls in Instances)
        {
            if (GetIsOverlay(d) is {} value)
            {
                headerControls.IsOverlay = value;
            }
        }
    }

    #endregion

    #region IsContrast

    public static readonly DependencyProperty IsContrastProperty = DependencyProperty.RegisterAttached(
        "IsContrastProperty",
        typeof(bool?),
        typeof(HeaderManagement),
        new PropertyMetadata(default(bool?), OnIsContrastChanged)
    );

    public static void SetIsContrast([Early] DependencyObject element, [Late] bool? value)
    {
        Check.NotNull(element);
        element.SetValue(IsContrastProperty, value);
    }

    [Late]
    public static bool? GetIsContrast([Early] DependencyObject element)
    {
        Check.NotNull(element);
        return (bool?)element.GetValue(IsContrastProperty);
    }

    private static void OnIsContrastChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        foreach (IHeaderControls headerControls in Instances)
        {
            if (GetIsContrast(d) is {} value)
            {
                headerControls.IsContrast = value;
            }
        }
    }

    #endregion

    #region IsBackVisible

    public static readonly DependencyProperty IsBackVisibleProperty = DependencyProperty.RegisterAttached(
        "IsBackVisibleProperty",
        typeof(bool?),
        typeof(HeaderManagement),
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
        foreach (IHeaderControls headerControls in Instances)
        {
            if (GetIsBackVisible(d) is {} value)
            {
                headerControls.IsBackVisible = value;
            }
        }
    }

    #endregion

    #region BackCommand

    public static readonly DependencyProperty BackCommandProperty = DependencyProperty.RegisterAttached(
        "BackCommandProperty",
        typeof(IPresentationCommand),
        typeof(HeaderManagement),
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
    /// A null command is skipped, so clearing BackCommand keeps each control's last command; only
    /// SyncWith falls back to DefaultBackCommand.
    /// </summary>
    private static void OnBackCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        foreach (IHeaderControls headerControls in Instances)
        {
            if (GetBackCommand(d) is {} value)
            {
                headerControls.BackCommand = value;
            }
        }
    }

    #endregion

    #endregion

    /// <summary>
    /// Pushes all seven values from d whether or not they changed, which the callbacks cannot do.
    /// For example, if d sets only IsHidden to true, each control ends with IsHidden true and the
    /// other four flags false. Title is assigned even when null.
    /// </summary>
    public static void SyncWith(DependencyObject d)
    {
        Check.NotNull(d);
        foreach (IHeaderControls headerControls in Instances)
        {
            headerControls.IsContrast = GetIsContrast(d).GetValueOrDefault();
            headerControls.IsOverlay = GetIsOverlay(d).GetValueOrDefault();
            headerControls.IsHidden = GetIsHidden(d).GetValueOrDefault();
            headerControls.IsLogoVisible = GetIsLogoVisible(d).GetValueOrDefault();
            headerControls.Title = GetTitle(d);
            headerControls.IsBackVisible = GetIsBackVisible(d).GetValueOrDefault();
            // An unset or null BackCommand falls back to the control's own DefaultBackCommand
            // instead of keeping the previous command.
            headerControls.BackCommand = GetBackCommand(d) ?? headerControls.DefaultBackCommand;
        }
    }
}
