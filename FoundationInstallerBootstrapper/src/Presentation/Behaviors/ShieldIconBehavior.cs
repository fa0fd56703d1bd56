/*
 * Provides an attached IsShieldIcon flag for WPF elements. Setting it to true on an Image fills
 * the image with the UAC shield when the process is judged not elevated, and collapses the image
 * otherwise.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Foundation.Annotations;
using Foundation.Installer.Bootstrapper.Interop;

namespace Foundation.Installer.Bootstrapper.Presentation.Behaviors;

public static class ShieldIconBehavior
{
    public static readonly DependencyProperty IsShieldIconProperty =
        DependencyProperty.RegisterAttached(
            "IsShieldIcon",
            typeof(bool),
            typeof(ShieldIconBehavior),
            new FrameworkPropertyMetadata(IsShieldIconPropertyChangedCallback));

    public static void SetIsShieldIcon(DependencyObject element, bool value)
    {
        Check.NotNull(element, nameof(element));

        element.SetValue(IsShieldIconProperty, value);
    }

    public static bool GetIsShieldIcon(DependencyObject element)
    {
        Check.NotNull(element, nameof(element));

        return (bool)element.GetValue(IsShieldIconProperty);
    }

    private static void IsShieldIconPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Non-Image targets and changes to false are ignored, so clearing the flag leaves the
        // current icon and visibility as they were.
        if (d is Image image)
        {
            if (true.Equals(e.NewValue))
            {
                TrySetShieldIcon(image);
            }
        }
    }

    private static bool IsElevated()
    {
        var identity = System.Security.Principal.WindowsIdentity.GetCurrent();

        // The token is treated as elevated when its owner SID differs from its user SID.
        return identity.Owner != identity.User;
    }

    private static void TrySetShieldIcon(Image image)
    {
        ImageSource? imageSource = null;

        try
        {
            if (!IsElevated())
            {
                imageSource = UnsafeNativeMethods.GetUacShield();
            }
        }
        catch (Win32Exception)
        {
        }

        // A failed shield lookup leaves imageSource null, so the image is collapsed instead of an
        // error being raised.
        image.Source = imageSource;
        image.Visibility = imageSource is not null ? Visibility.Visible : Visibility.Collapsed;
    }
}
