using Foundation.Annotations;
using Foundation.Composition;

namespace Calvotor.Wsc.Communication
{
    /// <summary>
    /// Registers the routing of the Security Center's action requests; the request handler itself
    /// is found by the program's command handlers component, which scans this assembly.
    /// </summary>
    public sealed class WscCommunicationComponent : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            // One router: the handler routes through it, the program listens to it.
            registrar.RegisterSingleton<IWscCommandRouter, WscCommandRouter>(typeof(WscCommandRouter));
        }
    }
}
