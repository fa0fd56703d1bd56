/*
 * A user control with no code beyond loading its XAML layout, and a DataTemplate attribute pairs
 * it with the IUsbManagerViewModel interface type.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Foundation.Sdk.Presentation.Composition;
using Suite.Client.Av.Presentation.ViewModels;
using Suite.Client.Av.Presentation.ViewModels.Usb;
using Foundation.Sdk.Presentation.Controls;

namespace Suite.Client.Av.Presentation.Views.Tabs
{
    [DataTemplate(typeof(IUsbManagerViewModel))]
    public partial class UsbManagerView : UserControl
    {
        #region <Constructor>
        public UsbManagerView()
        {
            // Builds the element tree from the markup, and the named parts of the control exist
            // only once this call has run.
            InitializeComponent();
        }
        #endregion

        
    }
}
