/*
 * Wraps a toast's content view model together with its placement key and error flag. All three are
 * copied once from the parameters after a null check and never change afterwards.
 */
using Foundation.Annotations;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Tracking;

namespace Suite.Client.Presentation.ViewModels.Toasts
{
    internal sealed class ToastViewModel : ViewModel, IToastViewModel
    {
        public ToastViewModel(ToastParameters parameters)
        {
            Check.NotNull(parameters, nameof(parameters));
            _content = parameters.Content;
            _isError = parameters.IsError;
            _placement = parameters.Placement;
        }
        /// <summary>
        /// Content is the only member here marked as a child view model.
        /// </summary>
        [Child]
        public IViewModel Content => _content;
        public TrackingKey Placement => _placement;
        public bool IsError => _isError;

        private readonly IViewModel
            _content;

        private readonly TrackingKey
            _placement;

        private readonly bool _isError;
    }
}
