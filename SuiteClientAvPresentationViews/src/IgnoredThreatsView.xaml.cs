/*
 * Code-behind for the ignored threats list view, with its layout in XAML. A DataTemplate attribute
 * names IIgnoredThreatsViewModel, and the class only builds that markup.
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
    /// Interaction logic for IgnoredThreatsView.xaml
    /// </summary>
    [DataTemplate(typeof(IIgnoredThreatsViewModel))]
    public partial class IgnoredThreatsView
    {
        #region Constructors

        public IgnoredThreatsView()
        {
            // Loads the paired XAML; named elements are not built until this runs.
            InitializeComponent();
        }
        #endregion
    }
}
