/*
 * A user control with no logic of its own whose layout comes from XAML, and a DataTemplate
 * attribute links it to the IThreatDetailsDialogViewModel interface type.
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
    [DataTemplate(typeof(IThreatDetailsDialogViewModel))]
    public partial class ThreatDetailsDialogView : UserControl
    {
        #region <Constructor>
        public ThreatDetailsDialogView()
        {
            // Creates the elements declared in the markup before the control is displayed.
            InitializeComponent();
        }
        #endregion
    }
}
