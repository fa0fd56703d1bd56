/*
 * Registers two attached properties that let any element carry a busy flag and a brush for a busy
 * spinner, with static Get/Set accessors for code and XAML. Neither property has metadata or a
 * change callback, so setting one only stores the value, and anything that should react must read
 * it itself.
 */
using System.Windows;
using System.Windows.Media;
using Foundation.Annotations;

namespace Foundation.Sdk.Presentation.Attached
{
    public static class ButtonProperties
    {
        /// <summary>
        /// Registered without metadata, so its default is false and GetIsInProgress can always
        /// unbox the stored value.
        /// </summary>
        public static readonly DependencyProperty IsInProgressProperty =
            DependencyProperty.RegisterAttached(
                "IsInProgress",
                typeof(bool),
                typeof(ButtonProperties));

        public static readonly DependencyProperty SpinnerForegroundProperty =
            DependencyProperty.RegisterAttached(
                "SpinnerForeground",
                typeof(Brush),
                typeof(ButtonProperties));

        public static void SetSpinnerForeground(DependencyObject element, System.Windows.Media.Brush value)
        {
            Check.NotNull(element, nameof(element)).SetValue(SpinnerForegroundProperty, value);
        }

        public static System.Windows.Media.Brush GetSpinnerForeground(DependencyObject element)
        {
            return (System.Windows.Media.Brush) Check.NotNull(element, nameof(element))
                .GetValue(SpinnerForegroundProperty);
        }

        public static bool GetIsInProgress(DependencyObject element)
        {
            return (bool) Check.NotNull(element, nameof(element)).GetValue(IsInProgressProperty);
        }

        public static void SetIsInProgress(DependencyObject element, bool value)
        {
            Check.NotNull(element, nameof(element)).SetValue(IsInProgressProperty, value);
        }
    }
}
