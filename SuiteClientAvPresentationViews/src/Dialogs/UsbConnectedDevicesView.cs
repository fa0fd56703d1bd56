/*
 * A markup-only user control whose DataTemplate attribute associates it with the
 * IUsbConnectedDevicesViewModel interface type, and the constructor does nothing beyond loading
 * the XAML.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Foundation.Sdk.Presentation.Composition;
using Suite.Client.Av.Presentation.ViewModels;
using Suite.Client.Av.Presentation.ViewModels.Dialogs;

namespace Suite.Client.Av.Presentation.Views.Dialogs
{
    [DataTemplate(typeof(IUsbConnectedDevicesViewModel))]
    public partial class UsbConnectedDevicesView : UserControl
    {
        #region <Constructor>
        public UsbConnectedDevicesView()
        {
            // Builds the control's element tree from its XAML markup.
            InitializeComponent();
        }
        #endregion
    }
}
