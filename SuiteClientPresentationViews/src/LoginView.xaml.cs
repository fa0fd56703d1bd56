using System.Windows.Controls;
using Foundation.Sdk.Presentation.Composition;
using Suite.Client.Presentation.ViewModels;

namespace Suite.Client.Presentation.Views
{
    [DataTemplate(typeof(ILoginViewModel))]
    public partial class LoginView : UserControl
    {
        /// <summary>
        /// Chosen for ILoginViewModel content through the attribute above.
        /// </summary>
        public LoginView()
        {
            // Builds the tree from the XAML; without it the control is empty.
            InitializeComponent();
        }

        /// <summary>
        /// A password box has no bindable password, so each change is handed to the view model.
        /// </summary>
        private void OnPasswordChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            if (DataContext is ILoginViewModel viewModel)
            {
                viewModel.Password = ((PasswordBox)sender).SecurePassword;
            }
        }
    }
}
