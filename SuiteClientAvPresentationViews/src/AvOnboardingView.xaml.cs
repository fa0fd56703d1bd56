/*
 * Code-behind for a WPF view whose layout lives in its XAML file. The class is tagged with a
 * DataTemplate attribute naming IAvOnboardingViewModel and has no logic beyond building that
 * markup.
 */
namespace Suite.Client.Av.Presentation.Views
{
    #region Directives

    using System.Windows;
    using System.Windows.Controls;

    using Suite.Client.Av.Presentation.ViewModels;
    using Foundation.Sdk.Presentation.Composition;
    using Foundation.Sdk.Presentation.ViewModels;
    #endregion

    /// <summary>
    /// Interaction logic for AvOnboardingView.xaml
    /// </summary>
    [DataTemplate(typeof(IAvOnboardingViewModel))]
    public partial class AvOnboardingView
    {
        #region Constructors

        public AvOnboardingView()
        {
            // Loads the paired XAML, so named elements are not built before this runs.
            InitializeComponent();
        }
        #endregion
    }
}
