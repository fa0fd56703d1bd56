/*
 * Code-behind for a signatures update card. It exposes the command, info text and the outdated,
 * updating and red-info flags as dependency properties for bindings in its XAML. Every property
 * defaults to null or false, so an unbound card has no command, no text and all flags off. The
 * only behaviour here re-reads the ToolTip binding each time the tooltip opens.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Suite.Client.Presentation.Views.Controls
{
    public partial class SignaturesUpdateCard : UserControl
    {
        /// <summary>
        /// Defaults to null, so the card has no command to invoke until one is bound.
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register(
                "Command",
                typeof(ICommand),
                typeof(SignaturesUpdateCard),
                new PropertyMetadata(null));

        public static readonly DependencyProperty InfoTextProperty = DependencyProperty.Register(
            "InfoText",
            typeof(string),
            typeof(SignaturesUpdateCard),
            new PropertyMetadata(null));

        public static readonly DependencyProperty IsOutdatedProperty =
            DependencyProperty.Register(
                "IsOutdated",
                typeof(bool),
                typeof(SignaturesUpdateCard),
                new PropertyMetadata(false));

        public static readonly DependencyProperty IsUpdatingProperty =
            DependencyProperty.Register(
                "IsUpdating",
                typeof(bool),
                typeof(SignaturesUpdateCard),
                new PropertyMetadata(false));

        /// <summary>
        /// IsInfoRed is a separate flag from IsOutdated, so the info text's colour can be driven
        /// independently of the outdated state.
        /// </summary>
        public static readonly DependencyProperty IsInfoRedProperty =
            DependencyProperty.Register(
                "IsInfoRed",
                typeof(bool),
                typeof(SignaturesUpdateCard),
                new PropertyMetadata(false));

        public SignaturesUpdateCard()
        {
            InitializeComponent();
        }

        public bool IsInfoRed
        {
            get { return (bool) GetValue(IsInfoRedProperty); }
            set { SetValue(IsInfoRedProperty, value); }
        }

        public bool IsUpdating
        {
            get { return (bool) GetValue(IsUpdatingProperty); }
            set { SetValue(IsUpdatingProperty, value); }
        }

        public bool IsOutdated
        {
            get { return (bool) GetValue(IsOutdatedProperty); }
            set { SetValue(IsOutdatedProperty, value); }
        }

        public string InfoText
        {
            get { return (string) GetValue(InfoTextProperty); }
            set { SetValue(InfoTextProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand) GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// GetBindingExpression returns null when ToolTip is not data-bound, so the
        /// null-conditional call turns this into a no-op. Otherwise UpdateTarget pulls the current
        /// source value even if the source raised no change notification.
        /// </summary>
        private void OnToolTipOpening(object d, ToolTipEventArgs e)
        {
            //force update tooltip binding
            this.GetBindingExpression(ToolTipProperty)?.UpdateTarget();
        }
    }
}
