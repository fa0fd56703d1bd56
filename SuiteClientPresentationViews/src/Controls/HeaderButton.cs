/*
 * A Button subclass that adds three dependency properties, a contrast flag plus normal and hover
 * foreground brushes, for styles or templates to bind to. The class itself contains no logic that
 * reads them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Suite.Client.Presentation.Views.Controls
{
    internal class HeaderButton : Button
    {
        /// <summary>
        /// IsContrast defaults to false.
        /// </summary>
        public static readonly DependencyProperty IsContrastProperty = DependencyProperty.Register(nameof(IsContrast), typeof(Boolean), typeof(HeaderButton),
                                                                      new PropertyMetadata(false));

        /// <summary>
        /// Both brushes default to null, so a template bound to them gets no brush until one is
        /// assigned.
        /// </summary>
        public static readonly DependencyProperty NormalForegroundProperty = DependencyProperty.Register(nameof(NormalForeground), typeof(Brush), typeof(HeaderButton),
                                                                            new PropertyMetadata(null));

        public static readonly DependencyProperty HoverForegroundProperty = DependencyProperty.Register(nameof(HoverForeground), typeof(Brush), typeof(HeaderButton),
                                                                           new PropertyMetadata(null));

        public Brush HoverForeground
        {
            get => (Brush)GetValue(HoverForegroundProperty);
            set => SetValue(HoverForegroundProperty, value);
        }

        public Brush NormalForeground
        {
            get => (Brush)GetValue(NormalForegroundProperty);
            set => SetValue(NormalForegroundProperty, value);
        }

        public Boolean IsContrast
        {
            get => (Boolean)GetValue(IsContrastProperty);
            set => SetValue(IsContrastProperty, value);
        }

        /// <summary>
        /// The constructor adds nothing to Button's default construction.
        /// </summary>
        public HeaderButton()
        {

        }
    }
}
