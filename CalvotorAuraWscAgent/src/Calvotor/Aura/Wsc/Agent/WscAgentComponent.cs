/*
 * Registers the agent services as singletons with the composition registrar, choosing by
 * WscServiceHelper.IsWscSupported between WscAgent with its named-pipe IPC client and
 * protected-service client, or DummyWscAgent when support is absent.
 */
using Calvotor.Sdk.ProtectedService.Communication.Client;
using Calvotor.Sdk.ProtectedService.Communication.Common.Ipc;
using Calvotor.Sdk.ProtectedService.Communication.Common.Ipc.NamedPipe;
using Calvotor.Wsc;
using Calvotor.Wsc.Dummy;
using Foundation.Annotations;
using Foundation.Common.SecurityCenter;
using Foundation.Composition;

namespace Calvotor.Aura.Wsc.Agent
{
	public sealed class WscAgentComponent : ICompositionComponent
	{
		public void Register([NotNull] ICompositionRegistrar registrar)
		{
			Check.NotNull(registrar, "registrar");
			// The support check runs only when Register is called, so the chosen implementation
			// stays fixed for every later resolution from this registrar.
			if (WscServiceHelper.IsWscSupported)
			{
				registrar.RegisterSingleton<IWscAgent, WscAgent>();
				registrar.RegisterSingleton<IIpcClient, NamedPipeClient>();
				registrar.RegisterSingleton<IProtectedServiceClient, ProtectedServiceClient>();
			}
			else
			{
				registrar.RegisterSingleton<IWscAgent, DummyWscAgent>();
			}
		}
	}
}
