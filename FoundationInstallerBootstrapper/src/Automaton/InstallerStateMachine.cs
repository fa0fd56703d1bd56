/*
 * Drives the installer stages. Initialize indexes each registered state by its stage and
 * subscribes to their transition requests and to the error and Tornetor notifications, and Start
 * then enters Initializing. Every move, whether requested by a state, an error or a Tornetor
 * detection, goes through Transit. Transit checks the current stage and the approvers, calls Goto,
 * and then records the stage in the shared state info. Dispose removes the same subscriptions.
 */
using System.Collections.Generic;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Composition;
using Foundation.Installer.Bootstrapper.Automaton.Base;
using Foundation.Installer.Common.Logging;

namespace Foundation.Installer.Bootstrapper.Automaton
{
    internal sealed class InstallerStateMachine : StateMachine<InstallerState>, IContainerScopeService, IInstallerStateMachine
    {
        private readonly IEnumerable<InstallerState> _statesEnumerable;
        private readonly IEnumerable<IStateTransitionApprover> _stateTransitionApprovers;
        private readonly IInstallerStateInfo _installerStateInfo;
        private readonly IInstallerStateSetter _installerStateSetter;
        private readonly INotifyInstallerError _notifyInstallerError;
        private readonly INotifyTornetorUpdate _notifyTornetorUpdate;
        private readonly ILogger _logger;
        /// <summary>
        /// Filled by Initialize, and Transit looks the target up here, so Initialize must run
        /// before Start. A stage with no registered state throws KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<InstallerStage, InstallerState> _states = new Dictionary<InstallerStage, InstallerState>();

        public InstallerStateMachine(
            [NotNull] IEnumerable<InstallerState> states,
            [NotNull] IEnumerable<IStateTransitionApprover> stateTransitionApprovers,
            [NotNull] IInstallerStateInfo installerStateInfo,
            [NotNull] IInstallerStateSetter installerStateSetter,
            [NotNull] INotifyInstallerError notifyInstallerError,
            [NotNull] INotifyTornetorUpdate notifyTornetorUpdate,
            [NotNull] ILogger logger)
            : base(logger)
        {
            _statesEnumerable = Check.NotNull(states, nameof(states));
            _stateTransitionApprovers = Check.NotNull(stateTransitionApprovers, nameof(stateTransitionApprovers));
            _installerStateInfo = Check.NotNull(installerStateInfo, nameof(installerStateInfo));
            _installerStateSetter = Check.NotNull(installerStateSetter, nameof(installerStateSetter));
            _notifyInstallerError = Check.NotNull(notifyInstallerError, nameof(notifyInstallerError));
            _notifyTornetorUpdate = Check.NotNull(notifyTornetorUpdate, nameof(notifyTornetorUpdate));
            _logger = logger;
        }

        public void Initialize()
        {
            _notifyInstallerError.Error += HandleError;
            _notifyTornetorUpdate.TornetorDetected += HandleTornetorInstalled;

            foreach (var state in _statesEnumerable)
            {
                // Dictionary.Add throws ArgumentException if two registered states report the same
                // stage.
                _states.Add(state.State, state);
                state.TransitionRequest += HandleStateTransitionRequest;
            }
        }
        private void HandleTornetorInstalled(object sender, System.EventArgs e)
        {
            // The detection event carries no data, so the update stage is entered with null.
            Transit(InstallerStage.TornetorUpdate, null);
        }

        public void Start() => Transit(InstallerStage.Initializing, null);

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var state in _states.Values)
                {
                    state.TransitionRequest -= HandleStateTransitionRequest;
                }

                _notifyInstallerError.Error -= HandleError;
                _notifyTornetorUpdate.TornetorDetected -= HandleTornetorInstalled;
            }

            base.Dispose(disposing);
        }

        private void HandleStateTransitionRequest(object sender, TransitionRequestEventArgs<InstallerStage> e) => Transit(e.TransitToState, e.Data);

        /// <summary>
        /// The error payload becomes the Error stage's data, passed on to Goto and to StateChanged
        /// listeners.
        /// </summary>
        private void HandleError(object sender, ValueEventArgs<ErrorData> e) => Transit(InstallerStage.Error, e.Value);

        private void Transit(InstallerStage state, object data)
        {
            // Once a terminal stage is reached no further transition happens, and the approvers
            // can veto the target. In either case the request is dropped silently.
            if (!_installerStateInfo.State.IsTerminal() && !state.NeedTerminate(_stateTransitionApprovers))
            {
                Goto(_states[state], data);
                // The stage is recorded only after Goto returns, so StateChanged observers see it
                // after the machine has switched.
                _installerStateSetter.SetState(state, data);
            }
        }
    }
}
