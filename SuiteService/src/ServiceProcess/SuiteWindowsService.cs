using System;
using System.ServiceProcess;
using Foundation.Common;
using Foundation.Composition;
using Foundation.Composition.SimpleInjector;
using Foundation.Logging.NLog;
using Foundation.Sdk;
using Foundation.Sdk.Composition.Modularity;
using Suite.Identity;

namespace Suite.Service.ServiceProcess
{
    /// <summary>
    /// The Windows service: on start it builds the service container and loads the host module,
    /// which loads the plugins and opens the RPC host; on stop it unloads them. It raises the
    /// logon and logoff events of the user sessions.
    /// </summary>
    internal sealed class SuiteWindowsService : ServiceBase, IServiceEvents
    {
        /// <summary>
        /// Null before a successful OnStart and after OnStop. It is assigned only once Build
        /// returns.
        /// </summary>
        private ICompositionContainer? _container;

        public SuiteWindowsService()
        {
            ServiceName = Defs.ProductVersionedServiceDisplayName;
            // Without this flag, OnSessionChange is never called and Logon and Logoff never fire.
            CanHandleSessionChangeEvent = true;
        }

        public event EventHandler? Logon;

        public event EventHandler? Logoff;

        protected override void OnStart(string[] args)
        {
            _container = new SimpleInjectorCompositor()
                .Create(ServiceName)
                .AddComponent<NLogComponent>()
                .AddComponent<SuiteServiceCompositionComponent>()
                .AddComponent(CompositionComponent.Create(registrar =>
                {
                    // The service registers itself, so components can subscribe to its Logon and
                    // Logoff events.
                    registrar.RegisterInstance<IServiceEvents>(this);
                    registrar.RegisterSingleton<IApplicationModule, RootModule>();
                }))
                .Build();

            _container.GetInstance<IApplication>().Run();
        }

        protected override void OnStop()
        {
            if (_container is null)
            {
                return;
            }

            // Blocks until the host module has unloaded, so unloading finishes before the
            // container that holds the module is disposed.
            _container.GetInstance<SuiteServiceHostModule>().UnloadAsync().GetAwaiter().GetResult();
            _container.Dispose();
            // Cleared so that a repeated stop returns early instead of disposing twice.
            _container = null;
        }

        protected override void OnSessionChange(SessionChangeDescription changeDescription)
        {
            // Every other reason, such as lock or unlock, is ignored.
            switch (changeDescription.Reason)
            {
                case SessionChangeReason.SessionLogon:
                    Logon.SafeInvoke(this, EventArgs.Empty);
                    break;
                case SessionChangeReason.SessionLogoff:
                    Logoff.SafeInvoke(this, EventArgs.Empty);
                    break;
            }
        }
    }
}
