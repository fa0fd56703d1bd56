/*
 * Turns a message string into a displayed toast. The text and flags go into
 * MessageToastParameters, and the injected factory builds the message view model from them. That
 * view model, the error flag and the placement are then packed into ToastParameters and handed to
 * the toast service.
 */
using Foundation.Annotations;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.ViewModels.Tracking;

namespace Suite.Client.Presentation.ViewModels.Toasts {
    [UsedImplicitly]
    internal sealed class MessageToastService : IMessageToastService {
        private readonly IToastService _toastService;

        private readonly IFactory<IMessageToastViewModel> _messageViewModelFactory;

        public MessageToastService(IToastService toastService, IFactory<IMessageToastViewModel> messageViewModelFactory) {
            Check.NotNull(toastService, nameof(toastService));
            Check.NotNull(messageViewModelFactory, nameof(messageViewModelFactory));
            _toastService = toastService;
            _messageViewModelFactory = messageViewModelFactory;
        }

        /// <summary>
        /// An empty message is rejected before any view model is created. isError is used twice:
        /// once inside the content and once on the outer toast parameters.
        /// </summary>
        public void Show(string message, bool isError, TrackingKey placement, bool showIcon = false) {
            Check.NotEmpty(message, nameof(message));
            ToastParameters parameters = new ToastParameters(_messageViewModelFactory.Create(ExplicitDependency.From(new MessageToastParameters {
                IsError = isError,
                Message = message,
                ShowIcon = showIcon
            }, false)), isError, placement);
            _toastService.Show(parameters);
        }
    }
}
