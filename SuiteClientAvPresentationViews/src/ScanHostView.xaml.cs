/*
 * Code-behind for the scan host view, with its layout in XAML. A DataTemplate attribute names
 * IScanHostViewModel, and the constructor only builds the markup.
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
    /// Interaction logic for ScanHostView.xaml
    /// </summary>
    [DataTemplate(typeof(IScanHostViewModel))]
    public partial class ScanHostView
    {
        #region Constructors

        public ScanHostView()
        {
            // Loads the paired XAML; named elements are not built until this runs.
            InitializeComponent();
        }
        #endregion
    }
}
