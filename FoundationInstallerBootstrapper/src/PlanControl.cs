/*
 * Starts engine planning for a chosen action. Plan raises Planning so subscribers can cancel. If
 * nobody cancels, it records the action in the plan info and asks the engine to plan the matching
 * launch action.
 */
using System;
using System.ComponentModel;
using Foundation.Annotations;
using LaunchApp = Microsoft.Tools.WindowsInstallerXml.Bootstrapper;


namespace Foundation.Installer.Bootstrapper
{
    public sealed class PlanEventArgs : CancelEventArgs
    {
        public PlanEventArgs(PlanAction action)
        {
            this.Action = action;
        }

        public PlanAction Action { get; }
    }

    internal sealed class PlanControl : IPlanControl, IPlanNotify
    {
        public PlanControl(IPlanInfoSetter planInfoSetter, LaunchApp.Engine engine)
        {
            Check.NotNull(planInfoSetter, nameof(planInfoSetter));
            Check.NotNull(engine, nameof(engine));

            _planInfoSetter = planInfoSetter;
            _engine = engine;
        }

        public event EventHandler<PlanEventArgs>? Planning;

        public void Plan(PlanAction action)
        {
            PlanEventArgs arg = new(action);
            this.Planning?.Invoke(this, arg);
            // A canceled plan leaves the plan info unchanged and does not call the engine.
            if (!arg.Cancel)
            {
                _planInfoSetter.SetPlanAction(action);

                // UninstallTornetor is planned as an engine Install, while the plan info keeps
                // UninstallTornetor. An unmapped action, such as Unknown, throws
                // InvalidOperationException after the action has already been stored.
                LaunchApp.LaunchAction launchAction = action switch
                {
                    PlanAction.Install =>           LaunchApp.LaunchAction.Install,
                    PlanAction.Uninstall =>         LaunchApp.LaunchAction.Uninstall,
                    PlanAction.Modify =>            LaunchApp.LaunchAction.Modify,
                    PlanAction.Repair =>            LaunchApp.LaunchAction.Repair,
                    PlanAction.UninstallTornetor =>   LaunchApp.LaunchAction.Install,

                    _ => throw new InvalidOperationException()
                };

                _engine.Plan(launchAction);
            }
        }

        readonly IPlanInfoSetter _planInfoSetter;
        readonly LaunchApp.Engine _engine;
    }
}
