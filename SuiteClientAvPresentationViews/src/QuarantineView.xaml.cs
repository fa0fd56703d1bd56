/*
 * Code-behind for the quarantine list view, with its layout in XAML. A DataTemplate attribute
 * names IQuarantineViewModel, and the constructor only builds the markup.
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
    /// Interaction logic for QuarantineView.xaml
    /// </summary>
    [DataTemplate(typeof(IQuarantineViewModel))]
    public partial class QuarantineView
    {
        #region Constructors

        public QuarantineView()
        {
            // Loads the paired XAML; named elements are not built until this runs.
            InitializeComponent();
        }
        #endregion
    }
}
