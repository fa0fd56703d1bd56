using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Installer.Common;
using Foundation.Installer.Common.Tracking;
using Foundation.Tracking;

namespace Foundation.Installer.UI.Tracking
{
    /// <summary>
    /// The installer's event tracking: every event goes to the log and to the reporting domains,
    /// and, during a fresh install, to the product's report file.
    /// </summary>
    public sealed class CommonUiTrackingComponent : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            registrar.AddComponent<HttpClientComponent>();
            registrar.AddComponent<CommonTrackingComponent>();

            registrar.RegisterSingleton<IEventTracker>(registry =>
                registry.GetInstance<ILoggingEventTracker>()
                        .Compose(
                            registry.GetInstance<IWebEventTracker>(),
                            registry.GetInstance<IFileSystemEventTracker>()
                                    .WithCondition(registry.GetInstance<InstallModeCondition>())));
            registrar.RegisterSingleton<InstallerOpenEventTracker>();
        }
    }
}
