/*
 * Toast state holding the error flag, the message and the icon flag, matching the arguments of
 * IMessageToastService.Show.
 */
using Foundation.Sdk.Presentation.ViewModels;

namespace Suite.Client.Presentation.ViewModels.Toasts
{
    public interface IMessageToastViewModel : IViewModel
    {
        bool IsError { get; }

        string Message { get; }

        bool ShowIcon { get; }
    }
}
