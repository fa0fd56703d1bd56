/*
 * Holds one toast message for display. The constructor copies the error flag, the text and the
 * icon flag from the parameters into read-only fields, and the properties return them unchanged.
 */
using Foundation.Sdk.Presentation.ViewModels;

namespace Suite.Client.Presentation.ViewModels.Toasts
{
    internal sealed class MessageToastViewModel : ViewModel, IMessageToastViewModel
    {
        public MessageToastViewModel(MessageToastParameters parameters)
        {
            _isError = parameters.IsError;
            _message = parameters.Message;
            _showIcon = parameters.ShowIcon;
        }
        public bool IsError => _isError;
        public string Message => _message;
        public bool ShowIcon => _showIcon;

        private readonly bool _isError;
        private readonly string _message;
        private readonly bool _showIcon;
    }
}
