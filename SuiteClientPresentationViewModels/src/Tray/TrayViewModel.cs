/*
 * Drives the tray icon. Buttons and state view models are created from plugin factories, and the
 * state collection is reduced to one TrayState and one error message. ProvideSubscriptions binds
 * UpdateState to the state collection, and OnInitialize runs it once so both values are set from
 * the start. TrayCommand toggles the main window's visibility.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;
using Foundation.Common.Collections;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels.Commands;
using Foundation.Sdk.Presentation.Window;
using Foundation.Composition.Extensibility;
using Foundation.Composition.Lifetimes;

namespace Suite.Client.Presentation.ViewModels.Tray
{
    public sealed class TrayViewModel : ViewModel, ITrayViewModel
    {
        public TrayViewModel(IMainWindowControls mainWindowControls,
            IPluginCatalog<IFactory<ITrayButtonViewModel>> trayButtonRegister,
            IPluginCatalog<IFactory<ITrayStateViewModel>> trayStateRegister)
        {
            Check.NotNull(mainWindowControls, nameof(mainWindowControls));
            Check.NotNull(trayButtonRegister, nameof(trayButtonRegister));
            Check.NotNull(trayStateRegister, nameof(trayStateRegister));
            // Each registered factory's Create result becomes one entry, so the button and state
            // sets come only from the plugin catalogs.
            _buttons = trayButtonRegister.Plugins
            .Select(factory => factory.Create());
            _states = trayStateRegister.Plugins.Select(factory => factory.Create());
            _trayCommand = new DelegateCommand(() => mainWindowControls.ToggleVisibility(),
                null);
        }

        [Child]
        public IObservableReadOnlyCollection<ITrayStateViewModel> States => _states;
        public string ErrorMessage
        {
            get { return _errorMessage; }
            private set { SetProperty(ref _errorMessage, value); }
        }
        [Child]
        public IObservableReadOnlyCollection<ITrayButtonViewModel> Buttons => _buttons;
        public TrayState State
        {
            get { return _state; }
            private set { SetProperty(ref _state, value); }
        }
        public IPresentationCommand TrayCommand
            => _trayCommand;

        protected override IEnumerable<IDisposable> ProvideSubscriptions()
        {
            yield return States.DeepBind(UpdateState);
        }
        protected override void OnInitialize()
        {
            base.OnInitialize();
            UpdateState();
        }

        private void UpdateState()
        {
            State = CalculateState();
            // This takes the state with the lowest Priority value; because OrderBy is stable, ties
            // keep collection order. Its ErrorMessage is used even when that state has no error,
            // and an empty collection gives null.
            ErrorMessage = States.OrderBy(x => x.Priority).FirstOrDefault()?.ErrorMessage;
        }

        private TrayState CalculateState()
        {
            // For example, the states {IsError, no indicator} and {no error, Indicator} give
            // ErrorAndIndicator. Without any error, only Indicator or Default is possible, and an
            // empty collection gives Default.
            bool hasError = States.Any(x => x.IsError);
            bool hasIndicator = States.Any(x => x.Indicator);
            if (hasError)
                return hasIndicator ? TrayState.ErrorAndIndicator : TrayState.Error;
            return hasIndicator ? TrayState.Indicator : TrayState.Default;
        }

        private string _errorMessage;
        private TrayState _state;
        private readonly IObservableReadOnlyCollection<ITrayStateViewModel>
            _states;
        private readonly IObservableReadOnlyCollection<ITrayButtonViewModel>
            _buttons;
        private readonly IPresentationCommand _trayCommand;
    }
}
