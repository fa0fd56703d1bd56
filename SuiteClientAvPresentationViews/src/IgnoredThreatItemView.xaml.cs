/*
 * Code-behind for a single ignored threat entry, with its layout in XAML. A DataTemplate attribute
 * names IIgnoredThreatItemViewModel, and the constructor only builds the markup.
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
    /// Interaction logic for IgnoredThreatItemView.xaml
    /// </summary>
    [DataTemplate(typeof(IIgnoredThreatItemViewModel))]
    public partial class IgnoredThreatItemView
    {
        #region Constructors

        public IgnoredThreatItemView()
        {
            // Loads the paired XAML; named elements are not built until this runs.
            InitializeComponent();
        }
        #endregion
    }
}
