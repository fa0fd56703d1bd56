using Foundation.Annotations;
using Foundation.Composition;

namespace Suite.Service.AuraPlatform.Profile;

/// <summary>
/// A composition component for the Profile Api.
/// </summary>
internal sealed class ProfileComponent : ICompositionComponent {
  /// <inheritdoc/>
  public void Register(ICompositionRegistrar registrar) {
    Check.NotNull(registrar);

    // Each part is registered as a singleton, so one shared instance of each serves every
    // resolution from this registrar.
    registrar.RegisterSingleton<IProfileHttpMessageHandlerFactory, ProfileHttpMessageHandlerFactory>();
    registrar.RegisterSingleton<IProfileApi, ProfileApi>();
    registrar.RegisterSingleton<IProfileUrlsSource, ProfileUrlsSource>();
  } // Register
} // ProfileComponent
