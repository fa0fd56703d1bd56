/*
 * Keeps the antivirus tray buttons and separators in step with the subscription, the on-demand
 * scan state, the engine state and the on-access setting state. Initialize subscribes to changes
 * in all of these, and each change reruns BindViewModels. That method works out which entries
 * should be visible, registers a factory for each newly visible one and disposes the registration
 * of each hidden one. Live registrations are kept per automation ID in a lock-guarded dictionary.
 * Dispose releases those registrations and then the subscriptions. Construction alone registers
 * nothing; Initialize must be called first.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Suite.Common.Account;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Extensions;
using Suite.Client.Account;
using Foundation.Composition;
using Foundation.Composition.Extensibility;
using Foundation.Composition.Lifetimes;
using Suite.Client.Presentation.ViewModels;
using Foundation.Sdk.Presentation.ViewModels;
using Calvotor.Abstractions.OnAccessScan;
using Calvotor.Abstractions.OnDemandScan;
using global::Calvotor.Abstractions.Engine;

using Suite.Client.Av.Presentation.ViewModels;

namespace Suite.Client.Av.Presentation
{
   internal sealed class AvTrayButtonAppender : IContainerScopeService
   {
      private readonly IAntivirusStatusInfo _antivirusStatusInfo;
      private readonly IOnAccessScanManager _onAccessScanManager;
      private readonly IAuthStateService _authStateService;
      private readonly IPluginRegister<IFactory<ITrayButtonViewModel>> _trayButtonRegister;
      /// <summary>
      /// An entry exists exactly while that tray item is shown; disposing its value is how the item
      /// is hidden again.
      /// </summary>
      private readonly Dictionary<String, IDisposable> _registeredTrayButtons;
      /// <summary>
      /// Fixed map from automation ID to the factory handed to the register; every ID that
      /// BindViewModels lists must have a key here.
      /// </summary>
      private readonly Dictionary<String, IFactory<ITrayButtonViewModel>> _trayButtonFactories;

      /// <summary>
      /// Guards _registeredTrayButtons across ShowViewModel, HideViewModel and Dispose.
      /// </summary>
      private readonly object _lockObject;
      /// <summary>
      /// Holds the change subscriptions made in Initialize, which are released in Dispose. The
      /// capacity is only the starting size; the list grows to four.
      /// </summary>
      private readonly List<IDisposable> _disposableList;

      public AvTrayButtonAppender(
                       IAuthStateService authStateService,
                       IAntivirusStatusInfo antivirusStatusInfo,
                       IOnAccessScanManager onAccessScanManager,
                       IPluginRegister<IFactory<ITrayButtonViewModel>> trayButtonRegister,
                       IFactory<IAvPauseTrayButtonViewModel> pauseButtonFactory,
                       IFactory<IAvResumeTrayButtonViewModel> resumeButtonFactory,
                       IFactory<IAvStopTrayButtonViewModel> stopButtonFactory,
                       IFactory<IAvScanProgressTrayButtonViewModel> progressButtonFactory,
                       IFactory<IAvEnableProtectionTrayButtonViewModel> protectButtonFactory,
                       IFactory<IAvProtectionTraySeparatorViewModel> protectSeparatorFactory,
                       IFactory<IAvScanActionsTraySeparatorViewModel> actionsSeparatorFactory)
      {
         Check.NotNull(authStateService, nameof(authStateService));
         Check.NotNull(antivirusStatusInfo, nameof(antivirusStatusInfo));
         Check.NotNull(onAccessScanManager, nameof(onAccessScanManager));
         Check.NotNull(trayButtonRegister, nameof(trayButtonRegister));
         Check.NotNull(pauseButtonFactory, nameof(pauseButtonFactory));
         Check.NotNull(resumeButtonFactory, nameof(resumeButtonFactory));
         Check.NotNull(stopButtonFactory, nameof(stopButtonFactory));
         Check.NotNull(progressButtonFactory, nameof(progressButtonFactory));
         Check.NotNull(protectButtonFactory, nameof(protectButtonFactory));
         Check.NotNull(protectSeparatorFactory, nameof(protectSeparatorFactory));
         Check.NotNull(actionsSeparatorFactory, nameof(actionsSeparatorFactory));

         _authStateService = authStateService;
         _antivirusStatusInfo = antivirusStatusInfo;
         _onAccessScanManager = onAccessScanManager;
         _trayButtonRegister = trayButtonRegister;
         _registeredTrayButtons = new Dictionary<String, IDisposable>();

         _lockObject = new object();

         // The keys are the same AccessibilityProperties automation IDs that BindViewModels uses,
         // which ties each visibility flag to its factory.
         _trayButtonFactories = new Dictionary<String, IFactory<ITrayButtonViewModel>>()
         {
            { AccessibilityProperties.ClientWindow_AV_Pause_Button.AutomationId, pauseButtonFactory },
            { AccessibilityProperties.ClientWindow_AV_Resume_Button.AutomationId, resumeButtonFactory },
            { AccessibilityProperties.ClientWindow_AV_Stop_Button.AutomationId, stopButtonFactory },
            { AccessibilityProperties.ClientWindow_AV_ScanProgress_Button.AutomationId, progressButtonFactory },
            { AccessibilityProperties.ClientWindow_AV_ProtectButton.AutomationId, protectButtonFactory },
            { AccessibilityProperties.ClientWindow_AV_ProtectionSeparator.AutomationId, protectSeparatorFactory },
            { AccessibilityProperties.ClientWindow_AV_ActionsSeparator.AutomationId, actionsSeparatorFactory },
         };

         _disposableList = new List<IDisposable>(capacity: 1);
      }

      #region IDisposable

      /// <summary>
      /// Registrations are disposed under the lock first, then the subscriptions. The dictionary is
      /// not cleared.
      /// </summary>
      public void Dispose()
      {
         lock (_lockObject)
         {
            foreach (var item in _registeredTrayButtons)
            {
               item.Value.Dispose();
            }
         }

         _disposableList.DisposeAll();
      }

      /// <summary>
      /// After subscribing, it runs BindViewModels once, so the tray matches the current state
      /// without waiting for a change.
      /// </summary>
      public void Initialize()
      {
         // The binding attaches the handler to AuthStateChanged and detaches it when disposed; the
         // event arguments are ignored because everything is recomputed.
         var authStateChangedBinding = EventBinding.Bind<ValueEventArgs<AuthStateChangedData>>(
             eventHandler => _authStateService.AuthStateChanged += eventHandler,
             eventHandler => _authStateService.AuthStateChanged -= eventHandler,
             e => BindViewModels());

         _disposableList.Add(authStateChangedBinding);

         // Each property binding reruns the full recompute whenever the selected property changes.
         _disposableList.Add(_antivirusStatusInfo.Bind(i => i.ScanState, BindViewModels));
         _disposableList.Add(_antivirusStatusInfo.Bind(i => i.EngineState, BindViewModels));
         _disposableList.Add(_onAccessScanManager.Bind(i => i.ScanSettingState, BindViewModels));

         BindViewModels();
      }
      #endregion

      /// <summary>
      /// Recomputes every flag from the current state on each call, so it does not depend on which
      /// change triggered it or on call order.
      /// </summary>
      private void BindViewModels()
      {
         var state = _onAccessScanManager.ScanSettingState;
         var scanState = _antivirusStatusInfo.ScanState;
         var engineState = _antivirusStatusInfo.EngineState;
         var isPremium = _authStateService.AuthState.Subscription.IsPremium;

         // The protect button and its separator share one flag: they need a premium subscription
         // and the Disabled on-access setting.
         var showProtect = isPremium &&
                           (state == AvOnAccessScanSettingState.Disabled ||
                            state == AvOnAccessScanSettingState.Disabled);

         // Pause has no premium check, unlike resume. Example: a non-premium user, Scanning,
         // Initialized shows pause; once Paused, resume stays hidden while stop and progress
         // remain.
         var showPause = scanState == AvOnDemandScanState.Scanning && engineState == EngineState.Initialized;

         var showResume = isPremium &&
                          scanState == AvOnDemandScanState.Paused &&
                          engineState == EngineState.Initialized;

         // Stop, progress and the actions separator show while scanning or paused, but only with
         // an Initialized engine. Any other engine state hides all scan actions.
         var showScanActions = (scanState == AvOnDemandScanState.Scanning || scanState == AvOnDemandScanState.Paused) &&
                               engineState == EngineState.Initialized;

         var viewmodels = new List<(String automationID, Boolean visible)>
         {
           ( AccessibilityProperties.ClientWindow_AV_ProtectButton.AutomationId, showProtect ),
           ( AccessibilityProperties.ClientWindow_AV_ProtectionSeparator.AutomationId, showProtect ),
           ( AccessibilityProperties.ClientWindow_AV_Pause_Button.AutomationId, showPause ),
           ( AccessibilityProperties.ClientWindow_AV_Resume_Button.AutomationId, showResume ),
           ( AccessibilityProperties.ClientWindow_AV_Stop_Button.AutomationId, showScanActions ),
           ( AccessibilityProperties.ClientWindow_AV_ScanProgress_Button.AutomationId, showScanActions ),
           ( AccessibilityProperties.ClientWindow_AV_ActionsSeparator.AutomationId, showScanActions ),
         };

         // Show and hide are idempotent per ID, so an unchanged flag leaves its registration
         // untouched.
         foreach (var (automationID, visible) in viewmodels)
         {
            if (visible)
            {
               ShowViewModel(automationID);
            }
            else
            {
               HideViewModel(automationID);
            }
         }
      }

      private void HideViewModel(String automationID)
      {
         lock (_lockObject)
         {
            // The entry is removed before being disposed, so the dictionary never keeps a disposed
            // registration.
            if (_registeredTrayButtons.TryGetValue(automationID, out IDisposable item))
            {
               _registeredTrayButtons.Remove(automationID);
               item.Dispose();
            }
         }
      }

      private void ShowViewModel(String automationID)
      {
         lock (_lockObject)
         {
            // Registers only when absent, so repeated visible results never create duplicate tray
            // items.
            if (!_registeredTrayButtons.ContainsKey(automationID))
            {
               // The factories indexer throws KeyNotFoundException for an ID that has no factory.
               _registeredTrayButtons.Add(automationID, _trayButtonRegister.Register(_trayButtonFactories[automationID]));
            }
         }
      }
   }
}
