/*
 * A user control built purely from XAML markup, and its DataTemplate attribute associates it with
 * the ITotalCleanerViewModel interface type.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Foundation.Sdk.Presentation.Composition;
using Suite.Client.Av.Presentation.ViewModels;
using Suite.Client.Av.Presentation.ViewModels.Tabs;

namespace Suite.Client.Av.Presentation.Views.Tabs
{
    [DataTemplate(typeof(ITotalCleanerViewModel))]
    public partial class TotalCleanerView : UserControl
    {
        #region <Constructor>
        public TotalCleanerView()
        {
            // Creates the elements declared in the markup, which must run before the control is
            // shown.
            InitializeComponent();
        }
        #endregion
    }
}
