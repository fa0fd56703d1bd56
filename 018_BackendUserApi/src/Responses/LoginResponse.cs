/*
 * Holds the result of a login call. It is a DataContract type in which only AccessToken and
 * Subscriber carry DataMember names, so a contract-aware serializer fills just those two from the
 * payload. The other account and limit values keep their defaults (null or zero) unless code in
 * this assembly assigns them through the internal setters.
 */
using System.Runtime.Serialization;
using Backend.UserApi.Model.UserInfo;
using Newtonsoft.Json;

namespace Backend.UserApi.Responses {
    [DataContract]
    public class LoginResponse : BaseBackendResponse {
        string accessToken;
        string name;
        long userId;
        int devicesLimit;
        int activatedDevices;
        int activeSessions;
        int sessionsLimit;
        string carrierName;
        string carrierId;
        Subscriber subscriber;

        public LoginResponse() {
        }

        /// <summary>
        /// Mapped from the payload key access_token. The serializer can still write it through the
        /// internal setter because the attribute opts it in.
        /// </summary>
        [DataMember(Name = "access_token")]
        public string AccessToken {
            get => accessToken;
            internal set => accessToken = value;
        }

        /// <summary>
        /// Has no DataMember, so under the DataContract opt-in rule deserialization skips this
        /// property and each one after it down to CarrierId.
        /// </summary>
        public string Name {
            get => name;
            internal set => name = value;
        }

        public long UserId {
            get => userId;
            internal set => userId = value;
        }

        public int DevicesLimit {
            get => devicesLimit;
            internal set => devicesLimit = value;
        }

        public int ActivatedDevices {
            get => activatedDevices;
            internal set => activatedDevices = value;
        }

        public int ActiveSessions {
            get => activeSessions;
            internal set => activeSessions = value;
        }

        public int SessionsLimit {
            get => sessionsLimit;
            internal set => sessionsLimit = value;
        }

        public string CarrierName {
            get => carrierName;
            internal set => carrierName = value;
        }

        public string CarrierId {
            get => carrierId;
            internal set => carrierId = value;
        }

        [DataMember(Name = "subscriber")]
        public Subscriber Subscriber {
            get => subscriber;
            internal set => subscriber = value;
        }
    }
}
