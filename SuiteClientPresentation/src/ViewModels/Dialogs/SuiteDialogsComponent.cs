/*
 * Registers the dialog services as singletons with the composition container. Because of this,
 * MessageDialogService and DetailsDialogPresenter receive the same CustomDialogPresenter instance.
 */
using Foundation.Annotations;
using Foundation.Composition;

namespace Suite.Client.Presentation.ViewModels.Dialogs
{
	internal sealed class SuiteDialogsComponent : ICompositionComponent
	{
		public void Register(ICompositionRegistrar registrar)
		{
			Check.NotNull(registrar, nameof(registrar));

			registrar.RegisterSingleton<ICustomDialogPresenter, CustomDialogPresenter>();
			registrar.RegisterSingleton<IMessageDialogService, MessageDialogService>();
			registrar.RegisterSingleton<IDetailsDialogPresenter, DetailsDialogPresenter>();
		}
	}
}
