/*
 * Registers the update presentation services with the container: three container-scope services
 * and three interface-to-singleton mappings. UpdateWallPresenter appears both as a container-scope
 * service and as the IUpdateWallPresenter singleton.
 */
using Foundation.Composition;
using Suite.Client.Presentation.Views;

namespace Suite.Client.Presentation.Update
{
	sealed class ApplicationUpdatePresentationComponent : ICompositionComponent
	{
		public void Register(ICompositionRegistrar registrar)
		{
			registrar.AppendContainerScopeService<ApplicationUpdateService>();
			registrar.AppendContainerScopeService<ApplicationUpdateNotificationsService>();
			registrar.AppendContainerScopeService<UpdateWallPresenter>();

			registrar.RegisterSingleton<IApplicationUpdateDialogService, ApplicationUpdateDialogService>();
			registrar.RegisterSingleton<IUpdateWallPresenter, UpdateWallPresenter>();
			registrar.RegisterSingleton<IUpdateWallStorage, UpdateWallStorage>();
		}
	}
}
