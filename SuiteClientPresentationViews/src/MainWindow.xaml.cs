/*
 * WPF window whose constructor only builds its XAML-defined content.
 */
using System.Windows;

namespace Suite.Client.Presentation.Views
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
