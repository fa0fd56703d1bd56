/*
 * Code-behind for a single quarantine entry, with its layout in XAML. A DataTemplate attribute
 * names IQuarantineItemViewModel, and the class only builds that markup.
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
    /// Interaction logic for QuarantineItemView.xaml
    /// </summary>
    [DataTemplate(typeof(IQuarantineItemViewModel))]
    public partial class QuarantineItemView
    {
        #region Constructors

        public QuarantineItemView()
        {
            // Loads the paired XAML; named elements are not built until this runs.
            InitializeComponent();
        }
        #endregion
    }
}
