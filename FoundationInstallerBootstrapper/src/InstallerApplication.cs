/*
 * Starts the bootstrapper application and drives it to the end. Run builds a composition container
 * from fixed components, the subclass's root components, and either the interactive or the
 * headless set. It then resolves IApplication, runs it, and waits for its Exited event to get the
 * exit code. The launch mode and notifier path are computed once and registered as a
 * LaunchParameters instance. While the container is being built, exceptions reach the engine log
 * through a temporary handler. The engine is always told to quit, with the application's exit code
 * or with -1 after an exception.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Threading;
using Foundation.Composition;
using Foundation.Composition.LightInject;
using Foundation.Sdk;
using Foundation.Installer.Common;
using Foundation.Installer.Bootstrapper.Automaton;
using Foundation.Installer.Bootstrapper.Components;
using Foundation.Installer.Bootstrapper.Diagnostics;
using Foundation.Installer.Bootstrapper.Headless;
using Foundation.Installer.Bootstrapper.Metadata;
using Foundation.Installer.Bootstrapper.Presentation;
using Foundation.Installer.Bootstrapper.Services;
using Foundation.Installer.Bootstrapper.Tracking;
using Foundation.Installer.Bootstrapper.Utilities;
using Foundation.Installer.UI.Tracking;
using Foundation.Sdk.Presentation.Services;
using LaunchApp = Microsoft.Tools.WindowsInstallerXml.Bootstrapper;


namespace Foundation.Installer.Bootstrapper
{
    /// <summary>
    /// Launch options computed once at the start of Run and registered in the container as an
    /// instance, so any component can read them.
    /// </summary>
    public sealed class LaunchParameters
    {
        public bool IsInteractive { get; init; }

        public string? NotifierPath { get; init; }
    }


    public abstract class InstallerApplication : LaunchApp.BootstrapperApplication
    {
        protected override async void Run()
        {
            int exitCode = 0;
            try
            {
                // The run is interactive only when the engine asked for full display and the
                // process runs in a user-interactive session. Any other display mode, or a
                // non-interactive session, takes the headless branch.
                LaunchParameters launchParameters = new()
                {
                    IsInteractive = this.Command.Display == LaunchApp.Display.Full && Environment.UserInteractive,
                    NotifierPath = Foundation.Installer.Bootstrapper.Utilities.ArgumentParser.Parse(this.Command.GetCommandLineArgs(), "notifier")
                };

                // This handler sends exceptions to the engine log while the container is composed
                // and built. It is removed right after the build.
                ExceptionManager.Setup();
                ExceptionManager.AddExceptionHandler(new Action<Exception>(this.LogException));

                ICompositionContainerBuilder containerBuilder = new LightInjectCompositor()
                    .Create("BA")
                    .AddComponent<DiagnosticsComponent>()
                    .AddComponent<LoggingComponent>()
                    .AddComponent<CommonUiTrackingComponent>()
                    .AddComponent<BootstrapperTrackingComponent>()
                    .AddComponent(new BootstrapperApplicationComponent(this))
                    .AddComponent<BootstrapperApplicationDataComponent>()
                    .AddComponent<RegistryComponent>()
                    .AddComponent<InstallerStateMachineComponent>()
                    .AddComponent<MachineryComponent>()
                    .AddComponent<SelectableComponentsComponent>()
                    .AddComponents(this.RootComponents)
                    .AddComponent(
                        (registrar) =>
                        {
                            registrar.RegisterInstance<LaunchParameters>(launchParameters, false);
                        });


                // Only one of the two sets is added, so services belonging to the other mode are
                // absent from the container.
                if (launchParameters.IsInteractive)
                {
                    containerBuilder
                        .AddComponent<PresentationComponent>()
                        .AddComponent<PresentationServicesComponent>()
                        .AddComponent<TornetorComponents>()
                        .AddComponents(this.InteractiveComponents);
                }
                else
                {
                    containerBuilder
                        .AddComponent<HeadlessComponent>()
                        .AddComponents(this.HeadlessComponents);
                }

                containerBuilder
                    .AddComponent<ServicesComponent>();


                // Not validated on build: headless runs leave out the interactive services that some
                // registrations (the Tornetor migration's) resolve only when used.
                ICompositionContainer container = containerBuilder
                    .WithOptions(new CompositionContainerOptionsBuilder { ValidateOnBuild = false })
                    .Build();
                await using (container.ConfigureAwait(false))
                {
                    // A new delegate for the same method and target compares equal to the one
                    // added earlier, so this removes that handler. Later failures still reach the
                    // catch below.
                    ExceptionManager.RemoveExceptionHandler(new Action<Exception>(this.LogException));
                    ExceptionManager.Teardown();

                    IApplication app = container.GetInstance<IApplication>();
                    // The wait subscribes to Exited before app.Run starts, so an Exited event
                    // raised during or right after Run is not missed.
                    Task<ValueEventArgs<int>> waitForApplicationExitTask =
                        TaskServices.WaitForEventAsync<ValueEventArgs<int>>(
                            (handler) => app.Exited += handler,
                            (handler) => app.Exited -= handler,
                            CancellationToken.None);

                    app.Run();

                    ValueEventArgs<int> exitEventArgs = await waitForApplicationExitTask.ConfigureAwait(false);
                    exitCode = exitEventArgs.Value;

                    // The single-instance scope is disposed explicitly here, before the await
                    // using block disposes the container itself.
                    container.GetInstance<ISingleInstanceScope>().Dispose();
                }
            }
            catch (Exception exc)
            {
                // This catch covers setup, the application run and the container's disposal.
                // exitCode stays 0 unless the application reports another value or this catch sets
                // -1.
                this.Engine.Log(LaunchApp.LogLevel.Error, exc.ToString());
                exitCode = -1;
                // Not rethrown: from this async void method it would end the host process, so
                // finally calls Quit with -1 instead.
            }
            finally
            {
                // Quit runs on both the success path and the failure path. It is the only place
                // the engine is told to end.
                this.Engine.Quit(exitCode);
            }
        }

        /// <summary>
        /// Components supplied by the subclass. The root components are always added, the headless
        /// ones only for non-interactive runs, and the interactive ones only for interactive runs.
        /// </summary>
        protected abstract IEnumerable<ICompositionComponent> RootComponents { get; }

        protected abstract IEnumerable<ICompositionComponent> HeadlessComponents { get; }

        protected abstract IEnumerable<ICompositionComponent> InteractiveComponents { get; }

        /// <summary>
        /// A null exception is ignored, so nothing is logged for it.
        /// </summary>
        void LogException(Exception? exception)
        {
            if (exception is not null)
            {
                this.Engine.Log(LaunchApp.LogLevel.Error, string.Format("Error: {0}", exception));
            }
        }
    }
}
