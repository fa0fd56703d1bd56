/*
 * Registers a container-scope service that hooks the process-wide ExceptionManager for as long as
 * the scope lives. It logs each non-null exception reported as unhandled or as an unobserved task
 * exception.
 */
using Foundation.Composition;
using Foundation.Installer.Common.Logging;
using System;

namespace Foundation.Installer.Common
{
    public sealed class DiagnosticsComponent : ICompositionComponent
    {
        public void Register(ICompositionRegistrar registrar) =>
            registrar.AppendToSingletonCollection<IContainerScopeService, ExceptionLoggingService>();

        private sealed class ExceptionLoggingService : IContainerScopeService
        {
            private readonly ILogger _logger;

            public ExceptionLoggingService(ILogger logger)
            {
                _logger = logger;
            }

            /// <summary>
            /// Setup subscribes ExceptionManager to the runtime events, and the handler added here
            /// then receives what they report.
            /// </summary>
            public void Initialize()
            {
                ExceptionManager.Setup();
                ExceptionManager.AddExceptionHandler(HandleException);
            }

            public void Dispose()
            {
                // Undoes Initialize in reverse order. Passing the same method group lets delegate
                // equality remove the handler.
                ExceptionManager.RemoveExceptionHandler(HandleException);
                ExceptionManager.Teardown();
            }

            private void HandleException(Exception exception)
            {
                if(exception != null)
                {
                    _logger.Log("Error: {0}", exception);
                }
            }
        }
    }
}
