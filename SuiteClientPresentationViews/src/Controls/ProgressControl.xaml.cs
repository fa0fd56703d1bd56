/*
 * Code-behind that exposes ProgressValue, IsIndeterminate and IsAccent as bindable dependency
 * properties for the control's XAML. It holds no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace Suite.Client.Presentation.Views.Controls
{
    public partial class ProgressControl : UserControl
    {
        /// <summary>
        /// Defaults to false, so the control uses its non-accent look unless IsAccent is set.
        /// </summary>
        public static readonly DependencyProperty IsAccentProperty =
            DependencyProperty.Register(
                "IsAccent",
                typeof(bool),
                typeof(ProgressControl),
                new PropertyMetadata(false));

        /// <summary>
        /// No coercion or validation callback is registered, so any double is stored as given,
        /// including values outside whatever range the XAML expects.
        /// </summary>
        public static readonly DependencyProperty ProgressValueProperty = DependencyProperty.Register(
            "ProgressValue",
            typeof(double),
            typeof(ProgressControl),
            new PropertyMetadata(0.0));

        /// <summary>
        /// Defaults to false, so the control shows ProgressValue unless indeterminate mode is
        /// turned on.
        /// </summary>
        public static readonly DependencyProperty IsIndeterminateProperty =
            DependencyProperty.Register(
                "IsIndeterminate",
                typeof(bool),
                typeof(ProgressControl),
                new PropertyMetadata(false));

        public ProgressControl()
        {
            InitializeComponent();
        }

        public double ProgressValue
        {
            get { return (double) GetValue(ProgressValueProperty); }
            set { SetValue(ProgressValueProperty, value); }
        }

        public bool IsIndeterminate
        {
            get { return (bool) GetValue(IsIndeterminateProperty); }
            set { SetValue(IsIndeterminateProperty, value); }
        }

        public bool IsAccent
        {
            get { return (bool) GetValue(IsAccentProperty); }
            set { SetValue(IsAccentProperty, value); }
        }
    }
}
