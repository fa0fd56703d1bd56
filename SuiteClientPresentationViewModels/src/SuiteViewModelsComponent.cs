using Foundation.Sdk.Presentation.Composition;
using Foundation.Composition;
using Foundation.Composition.Lifetimes;
using Foundation.Sdk.Composition;
using Foundation.Composition.Extensibility;
using JetBrains.Annotations;

namespace Suite.Client.Presentation.ViewModels
{
	[UsedImplicitly(ImplicitUseTargetFlags.Itself)]
	[ExtensionModule("Suite.Presentation")]
	public sealed class SuiteViewModelsComponent : ViewModelsComponent
	{
    /// <summary>
    /// Order matters here: the catalog must exist before base.OnRegister runs its import, or the
    /// import will not pick it up.
    /// </summary>
    protected override void OnRegister(ICompositionRegistrar registrar)
    {
      // Register this first, since we want the catalog to be picked by the import in base.OnRegister
      registrar.RegisterPluginCatalog<IFactory<ISettingsToggleViewModel>>();

      base.OnRegister(registrar);
    }
	}
}
