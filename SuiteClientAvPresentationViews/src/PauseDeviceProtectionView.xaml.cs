/*
 * Code-behind for the view that pauses device protection, with its layout in XAML. A DataTemplate
 * attribute names IPauseDeviceProtectionViewModel, and the constructor only builds the markup.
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
    /// Interaction logic for PauseDeviceProtectionView.xaml
    /// </summary>
    [DataTemplate(typeof(IPauseDeviceProtectionViewModel))]
    public partial class PauseDeviceProtectionView
    {
        #region Constructors

        public PauseDeviceProtectionView()
        {
            // Loads the paired XAML; named elements are not built until this runs.
            InitializeComponent();
        }
        #endregion
    }
}
