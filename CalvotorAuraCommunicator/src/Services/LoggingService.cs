using Calvotor.Aura.Communicator.Communication;
using static Foundation.Annotations.Check;

namespace Calvotor.Aura.Communicator.Services
{
    /// <summary>
    /// Switches the engine's debug logging through the communication service.
    /// </summary>
    internal class LoggingService : ILoggingService
    {
        private readonly ICommunicationService _communicationService;

        public LoggingService(ICommunicationService communicationService)
        {
            NotNull(communicationService, nameof(communicationService));

            // The same service instance serves both switches for the object's lifetime.
            _communicationService = communicationService;
        }

        /// <summary>
        /// Each switch returns the service's result as is, leaving a false return for the caller to
        /// handle.
        /// </summary>
        public bool EnableDebugLogging() => _communicationService.EnableDebugLogging();

        public bool DisableDebugLogging() => _communicationService.DisableDebugLogging();
    }
}
