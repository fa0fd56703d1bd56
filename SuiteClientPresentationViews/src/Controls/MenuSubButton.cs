using System;
using System.Windows;
using System.Windows.Controls;

namespace Suite.Client.Presentation.Views.Controls
{
    /// <summary>
    /// A sub button of a menu group, built from a menu button view model: its title, icons and
    /// state are held here for the menu's template to show.
    /// </summary>
    public class MenuSubButton : Button
    {
        /// <summary>
        /// Registered with MenuSubButton as owner, so each button holds its own Title; the default
        /// is null until a view model value is set.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(nameof(Title), typeof(string), typeof(MenuSubButton),
                                                                      new PropertyMetadata(null));

        /// <summary>
        /// The visibility converter reads IsActive on sub buttons; with the default false, a hidden
        /// button's group stays collapsed.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(nameof(IsActive), typeof(bool), typeof(MenuSubButton),
                                                                      new PropertyMetadata(false));

        /// <summary>
        /// The default is false; nothing in this class reads or changes it, so only the template or
        /// bindings give it meaning.
        /// </summary>
        public static readonly DependencyProperty IsMarkedProperty = DependencyProperty.Register(nameof(IsMarked), typeof(bool), typeof(MenuSubButton),
                                                                      new PropertyMetadata(false));

        /// <summary>
        /// The three icon keys default to null; nothing here falls back from HoverIconKey or
        /// ActiveIconKey to IconKey.
        /// </summary>
        public static readonly DependencyProperty IconKeyProperty = DependencyProperty.Register(nameof(IconKey), typeof(string), typeof(MenuSubButton),
                                                                      new PropertyMetadata(null));

        public static readonly DependencyProperty HoverIconKeyProperty = DependencyProperty.Register(nameof(HoverIconKey), typeof(string), typeof(MenuSubButton),
                                                                      new PropertyMetadata(null));

        public static readonly DependencyProperty ActiveIconKeyProperty = DependencyProperty.Register(nameof(ActiveIconKey), typeof(string), typeof(MenuSubButton),
                                                                      new PropertyMetadata(null));

        /// <summary>
        /// Held for the template; this class never shows the tooltip itself.
        /// </summary>
        public static readonly DependencyProperty DisabledToolTipProperty = DependencyProperty.Register(nameof(DisabledToolTip), typeof(string), typeof(MenuSubButton),
                                                                      new PropertyMetadata(null));

        /// <summary>
        /// Bindings, styles and XAML set the value through SetValue directly and bypass these
        /// wrappers, so logic put in a setter would not always run.
        /// </summary>
        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public bool IsActive
        {
            get => (bool)GetValue(IsActiveProperty);
            set => SetValue(IsActiveProperty, value);
        }

        public bool IsMarked
        {
            get => (bool)GetValue(IsMarkedProperty);
            set => SetValue(IsMarkedProperty, value);
        }

        public string IconKey
        {
            get => (string)GetValue(IconKeyProperty);
            set => SetValue(IconKeyProperty, value);
        }

        public string HoverIconKey
        {
            get => (string)GetValue(HoverIconKeyProperty);
            set => SetValue(HoverIconKeyProperty, value);
        }

        public string ActiveIconKey
        {
            get => (string)GetValue(ActiveIconKeyProperty);
            set => SetValue(ActiveIconKeyProperty, value);
        }

        public string DisabledToolTip
        {
            get => (string)GetValue(DisabledToolTipProperty);
            set => SetValue(DisabledToolTipProperty, value);
        }
    }
}
