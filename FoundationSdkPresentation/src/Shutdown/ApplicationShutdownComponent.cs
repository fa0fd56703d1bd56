/*
 * Registers the shutdown pieces: application controls are decorated so shutdown requests pass
 * through approval, the main-window closing handler and the combined approver are singletons, and
 * a plugin catalog collects the further approvers that the combined approver consults.
 */
using Foundation.Composition;
using Foundation.Composition.Extensibility;
using Foundation.Sdk.Presentation.Window;

namespace Foundation.Sdk.Presentation.Shutdown
{
    /// <summary>
    /// Components responsible for handling clean and safe application shutdown.
    /// </summary>
    public sealed class ApplicationShutdownComponent : ICompositionComponent
    {
        #region ICompositionComponent Members

        public void Register(ICompositionRegistrar registrar)
        {
            registrar.RegisterSingletonDecorator<IApplicationControls, ApplicationControlsShutdownDecorator>();

            registrar.RegisterSingleton<IMainWindowClosingHandler, MainWindowClosingHandler>(true);

            registrar.RegisterSingleton<IApplicationShutdownApprover, ApplicationShutdownApprover>();
            registrar.RegisterPluginCatalog<IApplicationShutdownApprover>();
        }

        #endregion
    }
}
