/*
 * A tray state with an integer Priority, an error flag and message, and an Indicator flag.
 */
using Foundation.Sdk.Presentation.ViewModels;

namespace Suite.Client.Presentation.ViewModels
{
    public interface ITrayStateViewModel : IViewModel
    {
        int Priority { get; }

        bool IsError { get; }

        string ErrorMessage { get; }

        bool Indicator { get; }
    }
}
