/*
 * Code-behind for the ready-to-scan view, with its layout in XAML. A DataTemplate attribute names
 * IReadyToScanViewModel, and the constructor only builds the markup.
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
    /// Interaction logic for ReadyToScanView.xaml
    /// </summary>
    [DataTemplate(typeof(IReadyToScanViewModel))]
    public partial class ReadyToScanView
    {
        #region Constructors

        public ReadyToScanView()
        {
            // Loads the paired XAML; named elements are not built until this runs.
            InitializeComponent();
        }
        #endregion
    }
}
