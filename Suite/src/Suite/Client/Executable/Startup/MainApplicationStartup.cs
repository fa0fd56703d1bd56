/*
 * Runs the main application only when the "MainApplication" single-instance scope can be opened.
 * Otherwise it forwards the first argument to the running client as a deep link and returns. When
 * the scope opens, it builds a child composition node with the shared services and registers the
 * scope in it. It then runs the presentation module on a dedicated STA thread and blocks until
 * that thread ends. Last, it flushes the global task queue and disposes the node.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Foundation;
using Foundation.Common.Threading;
using Foundation.Composition;
using Foundation.Sdk;
using Foundation.Sdk.Composition.Modularity;
using Foundation.Sdk.SingleInstance;
using Foundation.SystemNotifications.Installer;
using Suite.Client.Presentation;
using Suite.Common.DeepLinkIPC;

namespace Suite.Client.Executable.Startup
{
    internal sealed class MainApplicationStartup : IStartup
    {
        private static readonly NLog.ILogger Logger = NLog.LogManager.GetCurrentClassLogger();

        private readonly ICompositionNode _parentCompositionNode;
        private readonly ISingleInstanceGuard _singleInstanceGuard;

        public MainApplicationStartup(ICompositionNode parentCompositionNode, ISingleInstanceGuard singleInstanceGuard)
        {
            _parentCompositionNode = parentCompositionNode;
            _singleInstanceGuard = singleInstanceGuard;
        }

        public async Task ExecuteAsync(string[] args)
        {
            // Await using holds the scope until the method returns, so the name stays claimed
            // through the UI run and cleanup; null is treated as another instance running.
            await using var scope = await _singleInstanceGuard.TryOpenSingleInstanceScopeAsync("MainApplication").ConfigureAwait(false);
            if (scope is null)
            {
                Logger.Info("Another instance is already running");
                if (args.Length > 0)
                {
                    // Only the first argument is forwarded; for args {"a", "b"}, only "a" is sent.
                    await DeepLinkHandler.HandleLinkWithClient(args[0]);
                }
                else
                {
                    Logger.Error("Cannot process deep link, no args.");
                }

                return;
            }

            var applicationNode = _parentCompositionNode
                .CreateChild("MainApplication")
                .AddComponent(CompositionComponent.Create(registrar =>
                {
                    // The open scope doubles as the INotifySecondInstance service, so components
                    // in this node get the same scope object.
                    registrar.RegisterInstance<INotifySecondInstance>(scope);
                    registrar.AddComponent<SystemNotificationInstallerComponent>();

                    registrar.RegisterSingleton<IGlobalTaskQueue, GlobalTaskQueue>();
                    registrar.RegisterSingleton<Foundation.Common.Data.IValueProviderCatalog, Foundation.Common.Data.IValueProviderRegistrar, Foundation.Common.Data.ValueProviderCatalog>();
                    registrar.RegisterSingleton<IApplicationModule, RootModule>();
                    registrar.RegisterSingleton<SuitePresentationModule>();
                }))
                .Build();

            try
            {
                var uiThread = new Thread(() =>
                {
                    // GetResult blocks this thread until loading finishes, so Run starts on the
                    // STA thread after the module is loaded.
                    var suitePresentationModule = applicationNode.GetInstance<SuitePresentationModule>().LoadAsync().GetAwaiter().GetResult();
                    suitePresentationModule.Run();
                });
                // The apartment state must be set before Start; setting it on a started thread
                // throws.
                uiThread.SetApartmentState(ApartmentState.STA);
                uiThread.Name = "UI Thread";

                uiThread.Start();
                // Join blocks this method until Run returns, so the finally block runs only after
                // the UI thread ends.
                uiThread.Join();
            }
            finally
            {
                // An empty item is queued and awaited before disposal; this also runs if starting
                // the thread throws.
                await applicationNode.GetInstance<IGlobalTaskQueue>().Enqueue(() => Task.CompletedTask).ConfigureAwait(false);
                await applicationNode.DisposeAsync().ConfigureAwait(false);
            }
        }
    }
}
