using Foundation.Sdk.Presentation.ViewModels;

namespace Foundation.Installer.Bootstrapper.Presentation.Dialogs;

public interface IMessageViewModel : IViewModel
{
    /// <summary>
    /// The text a message dialog shows as its body.
    /// </summary>
    string Message { get; }
}
