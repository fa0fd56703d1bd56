/*
 * Code-behind for the paywall view, with its layout in XAML. A DataTemplate attribute names
 * IAvPaywallViewModel, and the constructor only builds the markup.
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
    /// Interaction logic for AvPaywallView.xaml
    /// </summary>
    [DataTemplate(typeof(IAvPaywallViewModel))]
    public partial class AvPaywallView
    {
        #region Constructors

        public AvPaywallView()
        {
            // Loads the paired XAML; named elements are not built until this runs.
            InitializeComponent();
        }
        #endregion
    }
}
