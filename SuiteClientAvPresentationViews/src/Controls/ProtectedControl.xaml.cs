/*
 * Code-behind for a user control that only loads its markup when constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace Suite.Client.Av.Presentation.Views.Controls
{
    public partial class ProtectedControl : UserControl
    {
        public ProtectedControl()
        {
            InitializeComponent();
        }
    }
}
