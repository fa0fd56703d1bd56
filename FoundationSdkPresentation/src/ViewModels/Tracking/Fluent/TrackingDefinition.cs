namespace Foundation.Sdk.Presentation.ViewModels.Tracking.Fluent
{
	/// <summary>
	/// Provides the entry point for building tracking definitions.
	/// </summary>
	public static class TrackingDefinition
    {
        /// <summary>
        /// Begins building a tracking definition for the specified view model.
        /// </summary>
        /// <typeparam name="TViewModel"></typeparam>
        /// <returns></returns>
        public static ViewModelTrackingBuilder<TViewModel> For<TViewModel>()
            where TViewModel : IViewModel
        {
            // Every call returns a fresh builder, so definitions never share state.
            return new ViewModelTrackingBuilder<TViewModel>();
        }
    }
}
