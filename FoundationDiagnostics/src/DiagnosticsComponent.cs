using Foundation.Annotations;
using Foundation.Common.Diagnostics;
using Foundation.Composition;
using Foundation.Diagnostics.AppDetails;
using Foundation.Diagnostics.ExceptionPreviewers;

namespace Foundation.Diagnostics
{
    /// <summary>
    /// Registers the exception previewer chain and the startup quirk service. The host registers
    /// the <see cref="Launcher.IDiagnosticsLauncher"/> that the app-domain previewer reports crashes
    /// to.
    /// </summary>
    public sealed class DiagnosticsComponent : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar)
        {
            Check.NotNull(registrar, nameof(registrar));

            registrar.RegisterSingleton<IDetailsFactory, DetailsFactory>();

            // ExceptionPreviewer ends the chain; each decorator runs before the one registered
            // ahead of it, so the app-domain previewer runs first.
            registrar.RegisterSingleton<IExceptionPreviewer, ExceptionPreviewer>();
            registrar.RegisterSingletonDecorator<IExceptionPreviewer, Win32ExceptionPreviewerDecorator>();
            registrar.RegisterSingletonDecorator<IExceptionPreviewer, OutOfMemoryExceptionPreviewerDecorator>();
            registrar.RegisterSingletonDecorator<IExceptionPreviewer, TargetAssemblyVersionPreviewerDecorator>();
            registrar.RegisterSingletonDecorator<IExceptionPreviewer, AppDomainExceptionPreviewer>();

            registrar.AppendContainerScopeService<ThrowExceptionFromQuirksService>();
        }
    }
}
