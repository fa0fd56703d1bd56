/*
 * Attaches actions to installer stages and runs them when the state info reports a stage change.
 * Each registration returns a disposable that removes only that registration. The extension
 * methods register one action for several stages and combine the returned disposables into one.
 * Initialize must run before actions can fire, because it subscribes to StateChanged, and Dispose
 * unsubscribes. The action list is guarded by a lock, but actions run outside it on a snapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Common;


namespace Foundation.Installer.Bootstrapper
{
    public static class InstallerStageActionsExtensions
    {
        public static IDisposable RegisterAction(this IInstallerStageActions installerStageActions,
            Action<object?> action, int order, params InstallerStage[] stages)
        {
            return Disposable.Create(stages
                .Select((stage) => installerStageActions.RegisterAction(stage, action, order)));
        }

        public static IDisposable RegisterAction(this IInstallerStageActions installerStageActions,
            Action<object?> action, params InstallerStage[] stages)
        {
            // Uses order 0, so these actions sort among other order-0 actions by registration
            // order.
            return Disposable.Create(stages
                .Select((stage) => installerStageActions.RegisterAction(stage, action, order: default)));
        }
    }

    internal sealed class InstallerStageActions : IInstallerStageActions, IInitializable, IDisposable
    {
        public InstallerStageActions(IInstallerStateInfo stateInfo)
        {
            Check.NotNull(stateInfo, nameof(stateInfo));
            _stateInfo = stateInfo;
            _actions = new();
            _actionsLock = new();
        }

        public void Initialize()
        {
            _stateInfo.StateChanged += this.HandleStateChanged;
        }

        public void Dispose()
        {
            _stateInfo.StateChanged -= this.HandleStateChanged;
        }

        public IDisposable RegisterAction(InstallerStage installerStage,
            Action<object?> action, int order)
        {
            RegisteredAction registeredAction = new(installerStage, action, order);
            // The lock keeps registration, removal and the snapshot in HandleStateChanged from
            // racing on the List, which is not thread-safe.
            lock (_actionsLock)
            {
                _actions.Add(registeredAction);
            }

            return Disposable.Create(
                () =>
                {
                    lock (_actionsLock)
                    {
                        _actions.Remove(registeredAction);
                    }
                });
        }

        /// <summary>
        /// Copies the matching actions under the lock, then invokes them outside it. An action can
        /// therefore register or dispose registrations without changing the list being iterated.
        /// OrderBy sorts in ascending order and is stable: orders 5, 0, 0 run as the two 0s in the
        /// order they were added, then the 5.
        /// </summary>
        void HandleStateChanged(object? sender, InstallerStateChangedEventArgs e)
        {
            RegisteredAction[] actions;
            lock (_actionsLock)
            {
                actions = _actions
                    .Where(
                        (action) =>
                        {
                            return action.InstallerStage == e.InstallerStage;
                        })
                    .OrderBy(
                        (action) =>
                        {
                            return action.Order;
                        })
                    .ToArray();
            }

            foreach (RegisteredAction item in actions)
            {
                // Each action receives the state change's Data payload. An exception from one
                // action skips the remaining actions and propagates to whoever raised
                // StateChanged.
                item.Action.Invoke(e.Data);
            }
        }

        /// <summary>
        /// A reference type without an Equals override, so Remove matches this exact instance. The
        /// same delegate registered twice makes two independent entries.
        /// </summary>
        sealed class RegisteredAction
        {
            public RegisteredAction(InstallerStage installerStage,
                Action<object?> action, int order)
            {
                Check.NotNull(action, nameof(action));
                this.InstallerStage = installerStage;
                this.Action = action;
                this.Order = order;
            }

            public InstallerStage InstallerStage { get; }

            public Action<object?> Action { get; }

            public int Order { get; }
        }

        readonly IInstallerStateInfo _stateInfo;
        readonly List<RegisteredAction> _actions;
        readonly object _actionsLock;
    }
}
