namespace Suite.Client.Av.Presentation.Views
{
    #region Directives

    using System.Windows;
    using System.Windows.Controls;

    using Foundation.Sdk.Presentation.ViewModels;
    #endregion

    /// <summary>
    /// A simple <see cref="StyleSelector"/> class to provide different style for ScanResultThreatsView
    /// </summary>
    public class ScanResultThreatsStyleSelector : StyleSelector
    {
        #region Fields

        /// <summary>
        /// Key looked up in the application-wide resources, not in this view's own resources.
        /// </summary>
        private const string ListBoxItemStaticStyle = "ListBoxItemStaticStyle";

        private double blankItemHeight;
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the size the blank item should occupy
        /// </summary>
        public double BlankItemHeight
        {
            get => blankItemHeight;
            set => blankItemHeight = value;
        }
        #endregion

        #region Methods

        /// <inheritdoc />
        public override Style SelectStyle(object item, DependencyObject container)
        {
            // View model items get the base result, which in WPF is null, so the container falls
            // back to its default or ItemContainerStyle.
            if (item is IViewModel)
                return base.SelectStyle(item, container);

            // Any other item gets the static style; a missing key yields null, and a resource that
            // is not a Style makes this cast throw.
            return (Style)Application.Current.Resources[ListBoxItemStaticStyle];
        }
        #endregion
    }
}
