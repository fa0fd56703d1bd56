/*
 * Code-behind for the scan type view, with its layout in XAML. A DataTemplate attribute names
 * IScanTypeViewModel, and the constructor only builds the markup.
 */
namespace Suite.Client.Av.Presentation.Views
{
    #region Directives

    using System.Windows;
    using System.Windows.Controls;

    using Suite.Client.Av.Presentation.ViewModels;
    using Foundation.Sdk.Presentation.Composition;
    #endregion

    /// <summary>
    /// Interaction logic for ScanTypeView.xaml
    /// </summary>
    [DataTemplate(typeof(IScanTypeViewModel))]
    public partial class ScanTypeView
    {
        #region Constructors

        public ScanTypeView()
        {
            // Loads the paired XAML; named elements are not built until this runs.
            InitializeComponent();
        }
        #endregion
    }
}
