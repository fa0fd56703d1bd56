/*
 * A user control whose content is defined entirely in XAML markup, and its DataTemplate attribute
 * ties the class to the IReportFalsePositiveDialogViewModel interface type.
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
    [DataTemplate(typeof(IReportFalsePositiveDialogViewModel))]
    public partial class ReportFalsePositiveDialogView : UserControl
    {
        #region <Constructor>
        public ReportFalsePositiveDialogView()
        {
            // Loads the markup into this control, so its named elements exist only after this
            // call.
            InitializeComponent();
        }
        #endregion
    }
}
