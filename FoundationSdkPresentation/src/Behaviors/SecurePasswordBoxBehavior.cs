/*
 * Attached properties that connect a PasswordBox, whose Password cannot be bound directly, to
 * bindings. Setting IsEnabled to true subscribes to the box's PasswordChanged and Unloaded events;
 * each edit then writes the result of ToReadOnly on the box's SecurePassword into the
 * SecurePassword property, which binds two-way by default. The Password property flows the other
 * way, copying a bound string into the box. Turning IsPasswordVisible on copies the box's current
 * text into Password, and unloading the box removes both handlers and turns visibility off.
 */
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Foundation.Annotations;
using Foundation.Common.Extensions;

namespace Foundation.Sdk.Presentation.Behaviors
{
    public static class SecurePasswordBoxBehavior
    {
        public static readonly DependencyProperty SecurePasswordProperty =
            DependencyProperty.RegisterAttached("SecurePassword",
                typeof(SecureString),
                typeof(SecurePasswordBoxBehavior),
                new FrameworkPropertyMetadata(null,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Two-way by default, so a binding both receives the text copied out by onVisible and can
        /// set the box's text through passwordChanged.
        /// </summary>
        public static readonly DependencyProperty PasswordProperty =
            DependencyProperty.RegisterAttached("Password",
                typeof(string),
                typeof(SecurePasswordBoxBehavior),
                new FrameworkPropertyMetadata(null,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, passwordChanged));

        /// <summary>
        /// Defaults to false, so a box only starts syncing once IsEnabled is set to true.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.RegisterAttached("IsEnabled",
                typeof(bool),
                typeof(SecurePasswordBoxBehavior),
                new PropertyMetadata(false, isEnabledChanged));

        /// <summary>
        /// Two-way by default; the box resets it to false on unload, and that reset flows back to a
        /// bound source.
        /// </summary>
        public static readonly DependencyProperty IsPasswordVisibleProperty =
            DependencyProperty.RegisterAttached("IsPasswordVisible",
                typeof(bool),
                typeof(SecurePasswordBoxBehavior),
                new FrameworkPropertyMetadata(false,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, isPasswordVisibleChanged));

        public static void SetIsEnabled(DependencyObject element, bool value)
        {
            Check.NotNull(element, nameof(element));

            element.SetValue(IsEnabledProperty, value);
        }

        public static bool GetIsEnabled(DependencyObject element)
        {
            Check.NotNull(element, nameof(element));

            return (bool)element.GetValue(IsEnabledProperty);
        }

        public static SecureString GetSecurePassword(DependencyObject element)
        {
            Check.NotNull(element, nameof(element));

            return (SecureString)element.GetValue(SecurePasswordProperty);
        }

        public static void SetSecurePassword(DependencyObject element, SecureString value)
        {
            Check.NotNull(element, nameof(element));

            element.SetValue(SecurePasswordProperty, value);
        }

        public static string GetPassword(DependencyObject element)
        {
            Check.NotNull(element, nameof(element));

            return (string)element.GetValue(PasswordProperty);
        }

        public static void SetPassword(DependencyObject element, string value)
        {
            Check.NotNull(element, nameof(element));

            element.SetValue(PasswordProperty, value);
        }

        public static bool GetIsPasswordVisible(DependencyObject element)
        {
            Check.NotNull(element, nameof(element));

            return (bool)element.GetValue(IsPasswordVisibleProperty);
        }

        public static void SetIsPasswordVisible(DependencyObject element, bool value)
        {
            Check.NotNull(element, nameof(element));

            element.SetValue(IsPasswordVisibleProperty, value);
        }

        private static void isEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is PasswordBox passwordBox))
            {
                return;
            }

            // Handlers are added only on a change to true; the callback runs only when the value
            // actually differs, so a repeated true does not add them again.
            if ((bool)e.NewValue)
            {
                passwordBox.PasswordChanged += PasswordBox_PasswordChanged;
                passwordBox.Unloaded += PasswordBox_Unloaded;
            }
        }

        private static void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (!(sender is PasswordBox passwordBox))
            {
                return;
            }

            // Runs on every edit, so a bound SecurePassword is refreshed after each keystroke.
            SetSecurePassword(passwordBox, passwordBox.SecurePassword.ToReadOnly());
        }

        private static void PasswordBox_Unloaded(object sender, RoutedEventArgs e)
        {
            if (!(sender is PasswordBox passwordBox))
            {
                return;
            }

            // Removing both handlers ends syncing for this box once it is unloaded.
            passwordBox.PasswordChanged -= PasswordBox_PasswordChanged;
            passwordBox.Unloaded -= PasswordBox_Unloaded;

            // Resetting visibility runs isPasswordVisibleChanged with false.
            SetIsPasswordVisible(passwordBox, false);
        }

        private static void passwordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is PasswordBox passwordBox))
            {
                return;
            }

            string newValue = (string)e.NewValue;

            // Writing Password raises the box's own PasswordChanged, so with IsEnabled on, the
            // SecurePassword property follows this value too.
            passwordBox.Password = newValue;
        }

        private static void isPasswordVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is PasswordBox passwordBox))
            {
                return;
            }

            if ((bool)e.NewValue)
            {
                onVisible(passwordBox);
            }
            else
            {
                onHidden(passwordBox);
            }

            // Focus is cleared after either change, so no element keeps keyboard focus once the
            // password is shown or hidden.
            Keyboard.ClearFocus();
        }

        private static void onVisible(PasswordBox passwordBox)
        {
            // Copies the typed text out as a plain string so it can be shown elsewhere through the
            // Password binding.
            SetPassword(passwordBox, passwordBox.Password);
        }

        private static void onHidden(PasswordBox passwordBox)
        {
        }
    }
}
