/*
 * Registers a fault detail catalog for the assembly holding VpnConnectionFaultException with the
 * plugin register when Initialize runs, and keeps the returned handle so Dispose can release it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Foundation.Annotations;
using Foundation.Common.Extensions;
using Foundation.Composition;
using Foundation.Composition.Extensibility;
using Foundation.Rpc.Client;

namespace Suite.Client.Vpn.Communication.Faults
{
    internal sealed class VpnCommunicationFaultsService : IContainerScopeService, IDisposable
    {
        private readonly IPluginRegister<IFaultDetailAssemblyCatalog> _register;
        private readonly List<IDisposable> _disposables;
        
        public VpnCommunicationFaultsService(IPluginRegister<IFaultDetailAssemblyCatalog> register)
        {
            Check.NotNull(register, nameof(register));
            _register = register;
            // Capacity one fits the single registration Initialize adds.
            _disposables = new List<IDisposable>(1);
        }
        
        public void Initialize()
        {
            // Each call adds another registration, and Dispose releases them all together.
            _disposables.Add(
                _register.Register(new FaultDetailAssemblyCatalog(
                    Enumerable.Repeat(typeof(VpnConnectionFaultException).Assembly, 1))));
        }
        
        public void Dispose()
        {
            _disposables.DisposeAll();
        }
    }
}
