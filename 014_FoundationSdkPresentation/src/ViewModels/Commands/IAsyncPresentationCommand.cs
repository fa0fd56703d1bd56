using System.ComponentModel;

namespace Foundation.Sdk.Presentation.ViewModels.Commands
{
    /// <summary>
    /// A command whose work runs asynchronously; IsBusy is true while it runs.
    /// </summary>
    public interface IAsyncPresentationCommand : IPresentationCommand, INotifyPropertyChanged
    {
        bool IsBusy { get; }
    }
}
