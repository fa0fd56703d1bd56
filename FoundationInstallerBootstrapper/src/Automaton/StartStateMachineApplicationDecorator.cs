/*
 * Wraps the application so that running it first starts the installer state machine; the Exited
 * event and Resources pass straight through to the wrapped instance.
 */
using System;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Sdk;
using Foundation.Sdk.Composition.Resources;

namespace Foundation.Installer.Bootstrapper.Automaton
{
    internal sealed class StartStateMachineApplicationDecorator : IApplication
    {
        private readonly IApplication _application;
        private readonly IInstallerStateMachine _installerStateMachine;

        public StartStateMachineApplicationDecorator([NotNull] IApplication application, [NotNull] IInstallerStateMachine installerStateMachine)
        {
            Check.NotNull(application, nameof(application));
            Check.NotNull(installerStateMachine, nameof(installerStateMachine));

            _application = application;
            _installerStateMachine = installerStateMachine;
        }

        public event EventHandler<ValueEventArgs<int>> Exited
        {
            add => _application.Exited += value;
            remove => _application.Exited -= value;
        }

        public IModuleResource Resources => _application.Resources;

        public void Run()
        {
            // Start comes first, so the Initializing state's background task has already been
            // started when the wrapped application's Run takes over.
            _installerStateMachine.Start();
            _application.Run();
        }
    }
}
