/*
 * Adds the schedule-scan toggle to the settings screen by registering its factory with the
 * settings toggle plugin register during Initialize. The returned registration handle is kept so
 * that Dispose can dispose it. If Dispose runs before Initialize, the list is empty and there is
 * nothing to dispose.
 */
using System;
using System.Collections.Generic;
using Foundation.Annotations;
using Foundation.Common.Extensions;
using Foundation.Composition;
using Foundation.Composition.Extensibility;
using Foundation.Composition.Lifetimes;
using Suite.Client.Presentation.ViewModels;

namespace Suite.Client.Av.Presentation.ViewModels
{
    /// <summary>
    ///  Service which appends the AV Settings UI
    /// </summary>
    internal sealed class AvSettingsAppenderService
        : IContainerScopeService, IDisposable
    {
        private readonly IPluginRegister<IFactory<ISettingsToggleViewModel>>
            _settingsTogglePluginRegister;
        private readonly IFactory<ScheduleScanSettingsToggleViewModel> _scheduleToggleFactory;
        private readonly List<IDisposable> _disposables;

        public AvSettingsAppenderService(
            IPluginRegister<IFactory<ISettingsToggleViewModel>>
                settingsTogglePluginRegister,
            IFactory<ScheduleScanSettingsToggleViewModel> scheduleToggleFactory
        )
        {
            Check.NotNull(settingsTogglePluginRegister, nameof(settingsTogglePluginRegister));
            Check.NotNull(scheduleToggleFactory, nameof(scheduleToggleFactory));

            _settingsTogglePluginRegister = settingsTogglePluginRegister;
            _scheduleToggleFactory = scheduleToggleFactory;
            // Capacity one matches the single registration that Initialize makes; a second
            // Initialize call would add another handle, and both handles would be disposed.
            _disposables = new List<IDisposable>(1);
        }

        public void Initialize()
        {
            // Register returns an IDisposable handle, which is stored here so that the
            // registration's lifetime ends with this service's Dispose.
            _disposables.Add(_settingsTogglePluginRegister.Register(_scheduleToggleFactory));
        }

        public void Dispose()
        {
            _disposables.DisposeAll();
        }
    }
}
