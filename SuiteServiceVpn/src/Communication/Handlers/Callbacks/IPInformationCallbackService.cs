/*
 * Publishes the user's public IP details to RPC clients. The callback factory registered in the
 * constructor converts the service's current IIPInformation into the IPInformation contract type.
 * UserIPInformationChanged, subscribed in Initialize, triggers Send. Dispose removes the
 * subscription before disposing the registration.
 */
using System;
using Suite.Common.Vpn;
using Suite.Common.Vpn.Communication.Callbacks;
using Suite.Service.Communication.Handlers;
using Foundation.Annotations;
using Foundation.Composition;
using Foundation.Networking.Web;
using Foundation.Rpc.Server;
using Foundation.Vpn.UserIP;

namespace Suite.Service.Vpn.Communication.Handlers.Callbacks
{
    [ExportAs(typeof(ICallbackService))]
    internal sealed class IPInformationCallbackService : ICallbackService
    {
        private readonly ICallbackRegistration m_CallbackRegistration;
        private readonly IUserIPInformationService m_UserIpInformationService;

        public IPInformationCallbackService(
            ICallbackRegistrar callbackRegistrar,
            IUserIPInformationService userIPInformationService)
        {
            Check.NotNull(callbackRegistrar, nameof(callbackRegistrar));
            // The value returned by Check.NotNull is stored directly, which combines the check
            // with the assignment.
            m_UserIpInformationService = Check.NotNull(userIPInformationService, nameof(userIPInformationService));
            m_CallbackRegistration = callbackRegistrar.Register(CreateIPInformationCallback);
        }

        public void Initialize()
        {
            m_UserIpInformationService.UserIPInformationChanged += UserIpInformationServiceOnUserIPInformationChanged;
        }

        public void Dispose()
        {
            m_UserIpInformationService.UserIPInformationChanged -= UserIpInformationServiceOnUserIPInformationChanged;
            m_CallbackRegistration.Dispose();
        }

        /// <summary>
        /// Copies six properties one by one from the service's interface type into the contract
        /// type sent to clients. A property added to either type must be mapped here before clients
        /// see it. A null info throws NullReferenceException on the first property access.
        /// </summary>
        private static IPInformation Convert(IIPInformation info)
        {
            return new IPInformation()
            {
                Address = info.Address,
                CountryCode = info.CountryCode,
                InternetServiceProvider = info.InternetServiceProvider,
                IsConnected = info.IsConnected,
                CountryName = info.CountryName,
                City = info.City
            };
        }

        private void UserIpInformationServiceOnUserIPInformationChanged(object sender, EventArgs e)
        {
            m_CallbackRegistration.Send();
        }

        private IPInformationCallback CreateIPInformationCallback()
        {
            return new IPInformationCallback()
            {
                IPInformation = Convert(m_UserIpInformationService.UserIPInformation)
            };
        }
    }
}
