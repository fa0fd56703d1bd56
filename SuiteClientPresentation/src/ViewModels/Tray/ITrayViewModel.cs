using System.Runtime.CompilerServices;
using Foundation.Common.Collections;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;

namespace Suite.Client.Presentation.ViewModels.Tray
{
    public enum TrayState
    {
        Normal,
        /// <summary>
        /// Alert and Success are separate states, with AlertSuccess covering both at once.
        /// </summary>
        Alert,
        Success,
        AlertSuccess,
        InternetOff,

        /// <summary>
        /// The names the tray view model and the tray icon give the same states: no state to show
        /// (the normal icon), an error, an indicator such as work in progress, or both.
        /// </summary>
        Default = Normal,
        Completed = Normal,
        Error = Alert,
        Indicator = Success,
        Progress = Success,
        ErrorAndIndicator = AlertSuccess
    }

    public interface ITrayViewModel : IViewModel
    {
        IPresentationCommand TrayCommand { get; }
        /// <summary>
        /// Observable so the tray menu follows buttons being added or removed.
        /// </summary>
        IObservableReadOnlyCollection<ITrayButtonViewModel> Buttons { get; }
        [NotifyPropertySet]
        TrayState State { get; }
        [NotifyPropertySet]
        string ErrorMessage { get; }
    }
}
