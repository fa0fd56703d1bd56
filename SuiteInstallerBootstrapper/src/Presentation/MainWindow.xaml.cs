/*
 * Code-behind for the main window; the constructor only loads the XAML-defined content through
 * InitializeComponent.
 */
using System.Windows;

namespace Suite.Installer.Bootstrapper.Presentation
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
#pragma warning disable S3264
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
#pragma warning restore S3264
}
