/*
 * Pairs an installer stage with a predicate over transition data that decides approval.
 */
using System;

namespace Foundation.Installer.Bootstrapper.Automaton;

public interface IStateTransitionApprover
{
    InstallerStage InstallerStage { get; }

    Func<object, bool> ApproveTransition { get; }
}
