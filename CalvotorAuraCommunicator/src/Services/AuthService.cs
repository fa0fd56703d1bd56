using Calvotor.Aura.Communicator.Communication;
using static Foundation.Annotations.Check;

namespace Calvotor.Aura.Communicator.Services
{
    /// <summary>
    /// Signs the engine in and out through the communication service.
    /// </summary>
    internal class AuthService : IAuthService
    {
        private readonly ICommunicationService _communicationService;

        public AuthService(ICommunicationService communicationService)
        {
            NotNull(communicationService, nameof(communicationService));

            // One service instance serves both calls for the object's lifetime.
            _communicationService = communicationService;
        }

        /// <summary>
        /// Both calls return the service's result unchanged; a false is not turned into an
        /// exception.
        /// </summary>
        public bool Login() => _communicationService.Login();

        public bool Logout() => _communicationService.Logout();
    }
}
