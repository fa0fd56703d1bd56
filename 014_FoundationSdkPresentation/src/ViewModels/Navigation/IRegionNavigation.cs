using Foundation.Composition.Lifetimes;

namespace Foundation.Sdk.Presentation.ViewModels.Navigation
{
    /// <summary>
    /// Navigation in one region: shows a view model there, or clears it.
    /// </summary>
    public interface IRegionNavigation
    {
        Region Region { get; }

        TViewModel Navigate<TViewModel>(TViewModel viewModel)
            where TViewModel : class, IViewModel;

        /// <summary>
        /// Resolves the view model from the container with the given dependencies and shows it.
        /// </summary>
        TViewModel Navigate<TViewModel>(params ExplicitDependency[] dependencies)
            where TViewModel : class, IViewModel;

        void Clear();
    }
}
