/*
 * Helpers for installer stages. Error and Finished count as terminal stages. NeedTerminate asks
 * the approvers registered for a stage whether the transition may proceed. The event arguments
 * carry the new stage and an optional payload.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Foundation.Annotations;
using Foundation.Installer.Bootstrapper.Automaton;


namespace Foundation.Installer.Bootstrapper
{
    public static class InstallerStageExtensions
    {
        internal static bool IsTerminal(this InstallerStage installerStage) =>
            installerStage == InstallerStage.Error ||
            installerStage == InstallerStage.Finished;

        internal static bool NeedTerminate(this InstallerStage installerStage,
            IEnumerable<IStateTransitionApprover> confirmActions)
        {
            // Stops at the first approver that refuses, so later approvers are not asked. When no
            // approver matches the stage, the result is false.
            foreach (var action in confirmActions.Where((p) => p.InstallerStage == installerStage))
            {
                if (!action.ApproveTransition(null))
                {
                    return true;
                }
            }

            return false;
        }
    }

    public sealed class InstallerStateChangedEventArgs : EventArgs
    {
        public InstallerStateChangedEventArgs(InstallerStage installerStage, object? data)
        {
            this.InstallerStage = installerStage;
            this.Data = data;
        }

        public InstallerStage InstallerStage { get; }

        public object? Data { get; }
    }
}
