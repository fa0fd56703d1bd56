/*
 * Adds three dependency properties to Button: IsContrast defaults to false, and NormalForeground
 * and HoverForeground default to a transparent brush. It also sets the default style key to its
 * own type, so WPF looks up a theme style keyed by HeaderButton. The class reads none of these
 * values itself; whatever uses them has to read them from a style or template. All three are
 * registered with plain PropertyMetadata, so changing them doesn't on its own trigger a new
 * measure or arrange.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace Suite.Installer.Bootstrapper.Presentation.Controls
{
    internal class HeaderButton : Button
    {
        public static readonly DependencyProperty IsContrastProperty;
        public static readonly DependencyProperty HoverForegroundProperty;
        public static readonly DependencyProperty NormalForegroundProperty;

        static HeaderButton()
        {
            IsContrastProperty = DependencyProperty.Register("IsContrast",
                typeof(bool),
                typeof(HeaderButton),
                new PropertyMetadata(false));

            NormalForegroundProperty = DependencyProperty.Register("NormalForeground",
                typeof(Brush),
                typeof(HeaderButton),
                new PropertyMetadata(Brushes.Transparent));

            HoverForegroundProperty = DependencyProperty.Register("HoverForeground",
                typeof(Brush),
                typeof(HeaderButton),
                new PropertyMetadata(Brushes.Transparent));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(HeaderButton),
                new FrameworkPropertyMetadata(typeof(HeaderButton)));
        }

        public bool IsContrast
        {
            get => (bool)GetValue(IsContrastProperty);
            set => SetValue(IsContrastProperty, value);
        }

        public Brush NormalForeground
        {
            get => (Brush)GetValue(NormalForegroundProperty);
            set => SetValue(NormalForegroundProperty, value);
        }

        public Brush HoverForeground
        {
            get => (Brush)GetValue(HoverForegroundProperty);
            set => SetValue(HoverForegroundProperty, value);
        }
    }
}
