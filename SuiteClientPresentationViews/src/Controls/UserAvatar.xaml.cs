/*
 * Code-behind for an avatar control that exposes Email and IsLarge as dependency properties for
 * its XAML. There is no logic here, so any behaviour for an empty or null Email lives in the XAML.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace Suite.Client.Presentation.Views.Controls
{
    public partial class UserAvatar : UserControl
    {
        /// <summary>
        /// Defaults to null until an Email value is bound.
        /// </summary>
        public static readonly DependencyProperty EmailProperty = DependencyProperty.Register(
            "Email",
            typeof(string),
            typeof(UserAvatar),
            new PropertyMetadata(null));

        /// <summary>
        /// Defaults to false, so the avatar uses its regular size unless IsLarge is set.
        /// </summary>
        public static readonly DependencyProperty IsLargeProperty = DependencyProperty.Register(
            "IsLarge",
            typeof(bool),
            typeof(UserAvatar),
            new PropertyMetadata(false));

        public UserAvatar()
        {
            InitializeComponent();
        }

        public bool IsLarge
        {
            get { return (bool)GetValue(IsLargeProperty); }
            set { SetValue(IsLargeProperty, value); }
        }

        public string Email
        {
            get { return (string)GetValue(EmailProperty); }
            set { SetValue(EmailProperty, value); }
        }
    }
}
