/*
 * A user control that exposes four bindable values as dependency properties: an error flag with
 * its message, a user name, and an active flag. Its code behind only loads the markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Suite.Client.Presentation.Views.Controls
{
	public partial class DashboardState :
		UserControl
	{
		/// <summary>
		/// IsError and Error are independent: setting a message does not raise the flag, so callers
		/// set both.
		/// </summary>
		public static readonly DependencyProperty IsErrorProperty =
			DependencyProperty.Register("IsError", typeof(bool), typeof(DashboardState), new PropertyMetadata(false));

		public static readonly DependencyProperty ErrorProperty =
			DependencyProperty.Register("Error", typeof(string), typeof(DashboardState), new PropertyMetadata(null));

		public static readonly DependencyProperty UserNameProperty =
			DependencyProperty.Register("UserName", typeof(string), typeof(DashboardState), new PropertyMetadata(null));

		/// <summary>
		/// Defaults to false, as does IsError; UserName and Error default to null.
		/// </summary>
		public static readonly DependencyProperty IsActiveProperty =
			DependencyProperty.Register("IsActive", typeof(bool), typeof(DashboardState), new PropertyMetadata(false));


		public bool IsActive
		{
			get { return (bool)GetValue(IsActiveProperty); }
			set { SetValue(IsActiveProperty, value); }
		}

		public string UserName
		{
			get { return (string)GetValue(UserNameProperty); }
			set { SetValue(UserNameProperty, value); }
		}

		public bool IsError
		{
			get { return (bool)GetValue(IsErrorProperty); }
			set { SetValue(IsErrorProperty, value); }
		}

		public string Error
		{
			get { return (string)GetValue(ErrorProperty); }
			set { SetValue(ErrorProperty, value); }
		}


		/// <summary>
		/// Loads the markup of this partial class.
		/// </summary>
		public DashboardState()
		{
			this.InitializeComponent();
		}
	}
}
