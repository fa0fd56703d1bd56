/*
 * Registers the web networking services with the composition container. Three IP information
 * service implementations are appended to one singleton collection, and a process manager is
 * registered as a singleton.
 */
using System.Runtime.CompilerServices;

using Foundation.Annotations;
using Foundation.Common.Process;
using Foundation.Composition;

namespace Foundation.Networking.Web
{
    public sealed class WebNetworkingComponent : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            // The registrar is checked before any service is added to it.
            registrar.NotNull(nameof(registrar));

            registrar.AppendToSingletonCollection<IIPInformationService, IPInformationMagicService>(false, true);
            registrar.AppendToSingletonCollection<IIPInformationService, IPInformationService>(false, true);
            registrar.AppendToSingletonCollection<IIPInformationService, IPInformationPSService>(false, true);
            registrar.RegisterSingleton<IProcessManager, ProcessManager>(false);
        }
    }
}
