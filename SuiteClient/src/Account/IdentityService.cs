/*
 * Sends identity status and enrollment queries through the service management layer and returns
 * the status from each response. It also holds an identity link and an enrollment state for
 * callers; these start as an empty string and NotEnrolled, and neither query changes them.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Foundation.Annotations;
using Foundation.Rpc.Client;
using NLog;
using Suite.Common.Account;
using Suite.Common.Communication.Queries;

namespace Suite.Client.Account
{
    public class IdentityService : IIdentityService
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        private readonly IServiceManagement _serviceManagement;

        private string _identityLink;
        private IdentityState _state;

        public IdentityService(IServiceManagement serviceManagement)
        {
            // Starts as an empty string rather than null, so readers of IdentityLink get a string
            // before SetIdentityUrl is called.
            _identityLink = string.Empty;
            _state = IdentityState.NotEnrolled;
            _serviceManagement = Check.NotNull(serviceManagement, nameof(serviceManagement));
        }

        public string IdentityLink
        {
            get => _identityLink;
            private set => _identityLink = value;
        }

        public IdentityState State
        {
            get => _state;
            set => _state = value;
        }

        /// <summary>
        /// This is the only way for callers to change IdentityLink, because its setter is private.
        /// </summary>
        public void SetIdentityUrl(string link)
        {
            IdentityLink = link;
        }

        public async Task<IdentityStatus> IdentityStatus()
        {
            try
            {
                // As in IdentityEnroll, communication failures are rethrown as an
                // AuthorizationException that wraps the original error.
                var identityStatus = await _serviceManagement.RequestAsync(new IdentityStatusQuery()).ConfigureAwait(false);
                return identityStatus.Status;
            }
            catch (ServiceCommunicationException e)
            {
                Logger.Trace(e, CultureInfo.InvariantCulture, "Getting new access data from error occurred.");
                throw new AuthorizationException("Unable to read the Status.", e);
            }
        }

        public async Task<IdentityStatus> IdentityEnroll(string firstName, string lastName, string email)
        {
            try
            {
                // Enrollment uses the same IdentityStatusQuery type as the status read, built with
                // the name and email arguments.
                var identityStatus = await _serviceManagement.RequestAsync(new IdentityStatusQuery(firstName, lastName, email)).ConfigureAwait(false);
                return identityStatus.Status;
            }
            catch (ServiceCommunicationException e)
            {
                Logger.Trace(e, CultureInfo.InvariantCulture, "Getting new access data from error occurred.");
                throw new AuthorizationException("Unable to read the Status.", e);
            }
        }
    }
}
