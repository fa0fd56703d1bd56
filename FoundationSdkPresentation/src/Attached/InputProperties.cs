/*
 * Declares two attached properties for input controls, a string Placeholder and an arbitrary
 * RightContent object, both defaulting to null and with no change callback.
 */
using System.Windows;
using Foundation.Annotations;

namespace Foundation.Sdk.Presentation.Attached
{
    public static class InputProperties
    {
        public static readonly DependencyProperty PlaceholderProperty =
            DependencyProperty.RegisterAttached("Placeholder", typeof(string), typeof(InputProperties),
                new PropertyMetadata(null));

        public static readonly DependencyProperty RightContentProperty =
            DependencyProperty.RegisterAttached("RightContent", typeof(object), typeof(InputProperties),
                new PropertyMetadata(null));

        /// <summary>
        /// Unlike the getters, the setters use a null-conditional call, so a null element is
        /// silently ignored instead of being rejected by Check.NotNull.
        /// </summary>
        public static void SetRightContent(DependencyObject element, object value)
        {
            element?.SetValue(RightContentProperty, value);
        }

        public static object GetRightContent(DependencyObject element)
        {
            Check.NotNull(element, nameof(element));

            return element.GetValue(RightContentProperty);
        }

        /// <summary>
        /// Same null handling as SetRightContent: a null element makes this a no-op.
        /// </summary>
        public static void SetPlaceholder(DependencyObject element, string value)
        {
            element?.SetValue(PlaceholderProperty, value);
        }

        public static string GetPlaceholder(DependencyObject element)
        {
            Check.NotNull(element, nameof(element));

            return (string) element.GetValue(PlaceholderProperty);
        }
    }
}
