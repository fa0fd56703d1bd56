/*
 * UserControl exposing Title and TitleBlockMargin as dependency properties, so its XAML and
 * callers can bind, style or set them.
 */
using System;
using System.Windows.Controls;
using Foundation;
using System.Windows;

namespace Suite.Client.Presentation.Views.Themes.Controls.Custom
{
    /// <summary>
    /// Логика взаимодействия для Setting.xaml
    /// </summary>
    public partial class Setting : UserControl
    {
        public Setting()
        {
            InitializeComponent();
        }
        /// <summary>
        /// WPF bindings and styles call GetValue and SetValue directly and bypass these wrappers,
        /// so logic added here would not always run.
        /// </summary>
        public String Title
        {
            get { return (String)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
        public Thickness TitleBlockMargin
        {
            get { return (Thickness)GetValue(TitleBlockMarginProperty); }
            set { SetValue(TitleBlockMarginProperty, value); }
        }

        /// <summary>
        /// Title defaults to null, and TitleBlockMargin below defaults to a zero Thickness on all
        /// sides.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(String), typeof(Setting),
           new PropertyMetadata(default(String)));
        public static readonly DependencyProperty TitleBlockMarginProperty = DependencyProperty.Register(nameof(TitleBlockMargin), typeof(Thickness), typeof(Setting),
           new PropertyMetadata(default(Thickness)));
    }
}
