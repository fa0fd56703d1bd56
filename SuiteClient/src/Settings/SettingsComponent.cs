using Foundation.Annotations;
using Foundation.Composition;

namespace Suite.Client.Settings;

/// <summary>
/// Describes the settings component that is responsible for registration of settings.
/// </summary>
internal sealed class SettingsComponent : ICompositionComponent
{
	#region Methods

	/// <inheritdoc cref="ICompositionComponent.Register"/>
	public void Register(ICompositionRegistrar registrar)
	{
		Check.NotNull(registrar, nameof(registrar));

		// One shared instance, so the cached values and the invalidation registration exist only
		// once.
		registrar.RegisterSingleton<IGeneralSettings, GeneralSettings>();
	}

	#endregion
}
