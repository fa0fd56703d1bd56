/*
 * Serves as the host's application entry point: running it loads the injected service host module
 * and blocks the calling thread until that asynchronous load finishes.
 */
using System;

using Foundation.Common;
using Foundation.Composition;
using Foundation.Sdk;
using Foundation.Sdk.Composition.Modularity;
using Foundation.Sdk.Composition.Resources;

namespace Suite.Service
{
    internal sealed class SuiteServiceApplication : IApplication
    {
        private readonly SuiteServiceHostModule m_serviceHostModule;
        private readonly IModuleResource m_moduleResource;

        public SuiteServiceApplication(SuiteServiceHostModule serviceHostModule)
        {
            m_serviceHostModule = serviceHostModule;
        }

        public event EventHandler<ValueEventArgs<int>> Exited
        {
            add { }
            remove { }
        }

        public IModuleResource Resources => m_moduleResource;

        /// <summary>
        /// Casts to LoadableModule to reach LoadAsync, then waits synchronously;
        /// GetAwaiter().GetResult() rethrows a load failure as its original exception rather than
        /// an AggregateException.
        /// </summary>
        public void Run()
        {
            ((LoadableModule<IServiceRegistry>)m_serviceHostModule).LoadAsync().GetAwaiter().GetResult();
        }
    }
}
