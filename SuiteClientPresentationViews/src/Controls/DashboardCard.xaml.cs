/*
 * Defines the bindable surface of a dashboard card: two images, header, body, info and status
 * text, busy and check flags, and two commands. Each value is held in a dependency property so the
 * card's markup and its callers can bind to it. The code behind has no logic beyond the
 * constructor, which loads the markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Suite.Client.Presentation.Views.Controls
{
	public partial class DashboardCard :
		UserControl
	{
		/// <summary>
		/// Defaults to null, as do Header, Text, InfoIcon, InfoText, StatusText and both commands,
		/// so any of them left unset is empty.
		/// </summary>
		public static readonly DependencyProperty IconProperty =
			DependencyProperty.Register("Icon", typeof (ImageSource), typeof (DashboardCard), new PropertyMetadata(null));

		public static readonly DependencyProperty HeaderProperty =
			DependencyProperty.Register("Header", typeof (string), typeof (DashboardCard), new PropertyMetadata(null));

		/// <summary>
		/// Binds two-way by default, so a binding such as {Binding Selected} written without a Mode
		/// also writes changes back to its source.
		/// </summary>
		public static readonly DependencyProperty IsCheckedProperty =
			DependencyProperty.Register("IsChecked", typeof(bool), typeof(DashboardCard), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

		/// <summary>
		/// Registered as a plain dependency property with no change callback, so this class never
		/// invokes it or checks CanExecute itself.
		/// </summary>
		public static readonly DependencyProperty CommandProperty =
			DependencyProperty.Register("Command", typeof(ICommand), typeof(DashboardCard), new PropertyMetadata(null));

		public static readonly DependencyProperty TextProperty =
			DependencyProperty.Register("Text", typeof(string), typeof(DashboardCard), new PropertyMetadata(null));
		
		public static readonly DependencyProperty InfoIconProperty =
			DependencyProperty.Register("InfoIcon", typeof(ImageSource), typeof(DashboardCard), new PropertyMetadata(null));

		public static readonly DependencyProperty InfoTextProperty =
			DependencyProperty.Register("InfoText", typeof(string), typeof(DashboardCard), new PropertyMetadata(null));

		/// <summary>
		/// A boolean kept separate from StatusText; setting one does not change the other.
		/// </summary>
		public static readonly DependencyProperty StatusProperty =
			DependencyProperty.Register("Status", typeof(bool), typeof(DashboardCard), new PropertyMetadata(false));

		public static readonly DependencyProperty StatusTextProperty =
			DependencyProperty.Register("StatusText", typeof(string), typeof(DashboardCard), new PropertyMetadata(null));

		/// <summary>
		/// Defaults to false; nothing in this class sets it, so callers must set or bind it.
		/// </summary>
		public static readonly DependencyProperty IsBusyProperty =
			DependencyProperty.Register("IsBusy", typeof(bool), typeof(DashboardCard), new PropertyMetadata(false));

		/// <summary>
		/// Defaults to false, so callers have to set it to true explicitly.
		/// </summary>
		public static readonly DependencyProperty IsCheckVisibleProperty =
			DependencyProperty.Register("IsCheckVisible", typeof(bool), typeof(DashboardCard), new PropertyMetadata(false));

		/// <summary>
		/// The only boolean here that defaults to true, so it stays enabled unless a caller sets it
		/// to false.
		/// </summary>
		public static readonly DependencyProperty IsCheckEnabledProperty =
			DependencyProperty.Register("IsCheckEnabled", typeof(bool), typeof(DashboardCard), new PropertyMetadata(true));

		/// <summary>
		/// Kept apart from Command, so the card can expose a second command next to its main one.
		/// </summary>
		public static readonly DependencyProperty InfoCommandProperty =
			DependencyProperty.Register("InfoCommand", typeof(ICommand), typeof(DashboardCard), new PropertyMetadata(null));


		public ICommand InfoCommand
		{
			get { return (ICommand)GetValue(InfoCommandProperty); }
			set { SetValue(InfoCommandProperty, value); }
		}

		public bool IsCheckVisible
		{
			get { return (bool)GetValue(IsCheckVisibleProperty); }
			set { SetValue(IsCheckVisibleProperty, value); }
		}

		public bool IsBusy
		{
			get { return (bool)GetValue(IsBusyProperty); }
			set { SetValue(IsBusyProperty, value); }
		}

		public ImageSource Icon
		{
			get { return (ImageSource)GetValue(IconProperty); }
			set { SetValue(IconProperty, value); }
		}

		public string Header
		{
			get { return (string)GetValue(HeaderProperty); }
			set { SetValue(HeaderProperty, value); }
		}

		/// <summary>
		/// When IsChecked has a two-way binding, assigning it from code keeps the binding and
		/// writes the new value through to its source.
		/// </summary>
		public bool IsChecked
		{
			get { return (bool)GetValue(IsCheckedProperty); }
			set { SetValue(IsCheckedProperty, value); }
		}

		public bool IsCheckEnabled
		{
			get { return (bool)GetValue(IsCheckEnabledProperty); }
			set { SetValue(IsCheckEnabledProperty, value); }
		}

		public ICommand Command
		{
			get { return (ICommand)GetValue(CommandProperty); }
			set { SetValue(CommandProperty, value); }
		}

		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		public ImageSource InfoIcon
		{
			get { return (ImageSource)GetValue(InfoIconProperty); }
			set { SetValue(InfoIconProperty, value); }
		}

		public string InfoText
		{
			get { return (string)GetValue(InfoTextProperty); }
			set { SetValue(InfoTextProperty, value); }
		}

		public bool Status
		{
			get { return (bool)GetValue(StatusProperty); }
			set { SetValue(StatusProperty, value); }
		}

		public string StatusText
		{
			get { return (string)GetValue(StatusTextProperty); }
			set { SetValue(StatusTextProperty, value); }
		}
		
		
		/// <summary>
		/// Loads the markup of this partial class; the bindings declared there need it to run
		/// before they can take effect.
		/// </summary>
		public DashboardCard()
		{
			this.InitializeComponent();
		}
	}
}
