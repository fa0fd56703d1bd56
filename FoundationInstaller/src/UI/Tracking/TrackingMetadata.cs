using System.Windows;

namespace Foundation.Installer.UI.Tracking
{
    /// <summary>
    /// Marks an element as tracked and names the key its clicks are tracked under.
    /// </summary>
    public static class TrackingMetadata
    {
        /// <summary>
        /// Null by default, so an element has no key until one is set.
        /// </summary>
        public static readonly DependencyProperty KeyProperty = DependencyProperty.RegisterAttached(
            "Key", typeof(string), typeof(TrackingMetadata), new PropertyMetadata(null));

        /// <summary>
        /// Off by default; both this and Key are attached properties, so any element can carry
        /// them.
        /// </summary>
        public static readonly DependencyProperty TrackProperty = DependencyProperty.RegisterAttached(
            "Track", typeof(bool), typeof(TrackingMetadata), new PropertyMetadata(false));

        /// <summary>
        /// The cast holds for unset elements because the registered defaults, null and false, match
        /// the property types.
        /// </summary>
        public static string GetKey(DependencyObject element) => (string)element.GetValue(KeyProperty);

        public static void SetKey(DependencyObject element, string value) => element.SetValue(KeyProperty, value);

        public static bool GetTrack(DependencyObject element) => (bool)element.GetValue(TrackProperty);

        public static void SetTrack(DependencyObject element, bool value) => element.SetValue(TrackProperty, value);
    }
}
