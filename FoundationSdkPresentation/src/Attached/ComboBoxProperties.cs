/*
 * Declares a nullable double attached property, MinPopupSize, with null-checked accessors; it has
 * no change callback, so it only stores the value for whatever reads it.
 */
using System.Windows;
using Foundation.Annotations;

namespace Foundation.Sdk.Presentation.Attached
{
    public static class ComboBoxProperties
    {
        /// <summary>
        /// Typed double? so the default, null, can stand for no minimum being set.
        /// </summary>
        public static readonly DependencyProperty MinPopupSizeProperty =
            DependencyProperty.RegisterAttached(
                "MinPopupSize",
                typeof(double?),
                typeof(ComboBoxProperties));

        public static double? GetMinPopupSize(DependencyObject element)
        {
            Check.NotNull(element, nameof(element));

            return (double?)element.GetValue(MinPopupSizeProperty);
        }

        public static void SetMinPopupSize(DependencyObject element, double? value)
        {
            Check.NotNull(element, nameof(element));

            element.SetValue(MinPopupSizeProperty, value);
        }
    }
}
