/*
 * Hooks the VPN plugin module into the host's module-plugin lifecycle. The Host extension
 * component registers VpnPluginModule as a singleton and adds VpnServicePlugin to the
 * IModulePlugin collection. The plugin receives that module, forwards initialize to its LoadAsync
 * and destroy to its UnloadAsync, and exposes the module itself as its ModuleInfo.
 */
using System.Threading.Tasks;
using Foundation.Composition;
using Foundation.Sdk.Composition;
using Foundation.Sdk.Composition.Modularity;

namespace Suite.Service.Vpn
{
#pragma warning disable 1591
	internal sealed class VpnServicePlugin : IModulePlugin
	{
		public VpnServicePlugin( VpnPluginModule vpnPluginModule )
		{
			m_VpnPluginModule = vpnPluginModule;
		}

		public Task InitializeAsync()
		{
			return m_VpnPluginModule.LoadAsync();
		}

		public Task DestroyAsync()
		{
			return m_VpnPluginModule.UnloadAsync();
		}

		/// <summary>
		/// The module object doubles as the plugin's module info, so no separate descriptor is
		/// kept.
		/// </summary>
		public IApplicationModuleInfo ModuleInfo => m_VpnPluginModule;

		private readonly VpnPluginModule m_VpnPluginModule;
	}
#pragma warning restore 1591

	[ExtensionModule( "Host" )]
	public sealed class VpnServicePluginComponent : ICompositionComponent
	{
		#region IComponent implementation

		public void Register( ICompositionRegistrar registrar )
		{
			Foundation.Annotations.Check.NotNull( registrar, nameof( registrar ) );
			registrar.RegisterSingleton< VpnPluginModule >();
			registrar.AppendToSingletonCollection< IModulePlugin, VpnServicePlugin >( false, true );
		}

		#endregion
	}
}
