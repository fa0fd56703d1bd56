using Backend.UserApi.Model.UserInfo;
using System.Runtime.Serialization;

namespace Backend.UserApi.Responses
{
    /// <summary>
    /// Response for the users/current endpoint.
    /// </summary>
    [DataContract]
    public class CurrentResponse : BaseBackendResponse
    {
        /// <summary>
        /// Gets name of the user.
        /// </summary>
        public string Name { get; internal set; }

        /// <summary>
        /// Gets user id.
        /// </summary>
        public long UserId { get; internal set; }

        /// <summary>
        /// Gets maximum number of devices that this user can have. 
        /// </summary>
        public int DevicesLimit { get; internal set; }

        /// <summary>
        /// Gets the number of devices that are already activated.
        /// </summary>
        public int ActivatedDevices { get; internal set; }

        /// <summary>
        /// Gets the number of vpn sessions that this user can have simultaneously.
        /// </summary>
        public int ActiveSessions { get; internal set; }

        /// <summary>
        /// Gets the maximum number of devices that are allowed per service credentials.
        /// Example: if SessionsLimit = 6, this user can have 3 devices and 2 sessions 
        /// per each service credentials (vpn,ovpn,hydra/nepenthes)
        /// </summary>
        public int SessionsLimit { get; internal set; }

        /// <summary>
        /// Gets name of the carrier that this user has subscribed through.
        /// </summary>
        public string CarrierName { get; internal set; }

        /// <summary>
        /// Gets the id of the carrier that this user has subscribed through.
        /// </summary>
        public string CarrierId { get; internal set; }

        /// <summary>
        /// Gets Subscriber class
        /// </summary>
        [DataMember(Name="subscriber")]
        public Subscriber Subscriber { get; internal set; }
    }
}
