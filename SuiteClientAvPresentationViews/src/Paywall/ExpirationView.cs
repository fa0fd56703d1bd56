/*
 * A user control whose layout is defined in XAML, and a DataTemplate attribute links the class to
 * the IExpirationViewModel interface type.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Foundation.Sdk.Presentation.Composition;
using Suite.Client.Av.Presentation.ViewModels;
using Suite.Client.Av.Presentation.ViewModels.Paywall;

namespace Suite.Client.Av.Presentation.Views.Paywall
{
    [DataTemplate(typeof(IExpirationViewModel))]
    public partial class ExpirationView : UserControl
    {
        #region <Constructor>
        public ExpirationView()
        {
            // Loads the markup, so the control's elements are created before it is displayed.
            InitializeComponent();
        }
        #endregion
    }
}
