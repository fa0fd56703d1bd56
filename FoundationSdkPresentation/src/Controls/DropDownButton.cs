namespace Foundation.Sdk.Presentation.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;

    /// <summary>
    /// Represent a custom DropDownButton.
    /// </summary>
    public class DropDownButton : ToggleButton
    {
        /// <summary>
        /// Using a DependencyProperty as the backing store for IsBottomPlacement.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty IsBottomPlacementProperty;

        /// <summary>
        /// Using a DependencyProperty as the backing store for MenuProperty.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty MenuProperty;

        /// <summary>
        /// To know if the menu is open.
        /// </summary>
        private bool isMouseOver;

        /// <summary>
        /// Initializes a new instance of the <see cref="DropDownButton"/> class.
        /// </summary>
        public DropDownButton()
        {
            // IsChecked follows the IsMenuOpen path on this control itself rather than being
            // flipped by clicks.
            var binding = new Binding("IsMenuOpen") { Source = this };
            this.SetBinding(IsCheckedProperty, binding);
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(this.OnDataContextChanged);
        }

        /// <summary>
        /// Gets or sets position of the menu.
        /// </summary>
        public bool IsBottomPlacement
        {
            get
            {
                return (bool)this.GetValue(IsBottomPlacementProperty);
            }

            set
            {
                this.SetValue(IsBottomPlacementProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets menu to show.
        /// </summary>
        public ContextMenu Menu
        {
            get
            {
                return (ContextMenu)this.GetValue(MenuProperty);
            }

            set
            {
                this.SetValue(MenuProperty, value);
            }
        }

        /// <summary>
        /// Triggers when the menu change.
        /// </summary>
        /// <param name="d">Sender.</param>
        /// <param name="e">Trigerred event args.</param>
        private static void OnMenuChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = (DropDownButton)d;

            // Clearing Menu returns here without setting anything up.
            if (!(e.NewValue is ContextMenu contextMenu))
            {
                return;
            }

            // A context menu opens in a popup outside the button's visual tree and so does not
            // inherit its DataContext; it is copied here and kept in step by OnDataContextChanged.
            contextMenu.DataContext = button.DataContext;
            contextMenu.Closed += new RoutedEventHandler(button.OnMenuClosed);
            // Opened and Closed drive the isMouseOver flag that OnClick checks.
            contextMenu.Opened += new RoutedEventHandler(button.OnMenuOpened);
            contextMenu.PlacementTarget = button;
            contextMenu.Placement = PlacementMode.Custom;
            // Offsets are relative to the button's top-left corner; IsBottomPlacement chooses
            // between just below the button and level with its top.
            contextMenu.CustomPopupPlacementCallback += new CustomPopupPlacementCallback((Size size, Size targetSize, Point offset) =>
            {
                if (button.FlowDirection == System.Windows.FlowDirection.RightToLeft)
                {
                    // Places the menu one button width to the left of the button's origin.
                    // Example: a 40-wide button gives x = -40.
                    double xRightPos = -1f * targetSize.Width;
                    double yRightPos = button.IsBottomPlacement ? (double)targetSize.Height : 0;

                    var rightPlacement = new System.Windows.Controls.Primitives.CustomPopupPlacement(new Point(xRightPos, yRightPos), System.Windows.Controls.Primitives.PopupPrimaryAxis.Horizontal);

                    return new[] { rightPlacement };
                }

                // Lines up the menu's right edge with the button's right edge. Example: a 40-wide
                // button and a 120-wide menu give x = -80.
                double xPos = targetSize.Width - size.Width;
                double yPos = button.IsBottomPlacement ? (double)targetSize.Height : 0;

                // A horizontal primary axis lets WPF shift the popup sideways when it would run
                // off the screen.
                var placement = new System.Windows.Controls.Primitives.CustomPopupPlacement(new Point(xPos, yPos), System.Windows.Controls.Primitives.PopupPrimaryAxis.Horizontal);

                return new[] { placement };
            });
        }

        /// <summary>
        /// Override OnClick.
        /// </summary>
        protected override void OnClick()
        {
            // Base is not called, so a click never flips IsChecked itself. Clicks while the menu
            // is open, between Opened and Closed, do nothing instead of reopening it.
            if (this.Menu == null || this.isMouseOver)
            {
                return;
            }

            this.Menu.IsOpen = true;
        }

        /// <summary>
        /// Trigger when the menu is opened.
        /// </summary>
        /// <param name="sender">Object source.</param>
        /// <param name="e">Trigerred event args.</param>
        private void OnMenuOpened(object sender, RoutedEventArgs e)
        {
            this.isMouseOver = true;
        }

        /// <summary>
        /// Trigger when the menu is closed.
        /// </summary>
        /// <param name="sender">Object source.</param>
        /// <param name="e">Trigerred event args.</param>
        private void OnMenuClosed(object sender, RoutedEventArgs e)
        {
            this.isMouseOver = false;
        }

        /// <summary>
        /// Trigger when DataContext are changed.
        /// </summary>
        /// <param name="sender">Object source.</param>
        /// <param name="e">Trigerred event args.</param>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.Menu != null)
            {
                // Keeps an already attached menu on the new DataContext; a menu assigned later
                // gets it from OnMenuChanged.
                this.Menu.DataContext = this.DataContext;
            }
        }

        /// <summary>
        /// DropDownButton DependencyProperty definition.
        /// </summary>
        static DropDownButton()
        {
            // No default value is given, so it is false and menus appear level with the button's
            // top until set to true.
            IsBottomPlacementProperty = DependencyProperty.Register("IsBottomPlacement", typeof(bool), typeof(DropDownButton), new PropertyMetadata((PropertyChangedCallback)null));
            MenuProperty = DependencyProperty.Register("Menu", typeof(ContextMenu), typeof(DropDownButton), new UIPropertyMetadata(null, new PropertyChangedCallback(OnMenuChanged)));
        }
    }
}
