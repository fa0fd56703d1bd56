/*
 * Collects the inputs for a login request. A carrier id, device id, authentication method and
 * access token are fixed at construction, and optional device and locale details are set through
 * properties afterwards. Three constructors fill different subsets, so which fields are null
 * depends on the one used. Only the four constructor-set properties carry StringifyIncluded, and
 * ToString is built from this instance by the AttributesToString extension.
 */
using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;
using Backend.UserApi.Misc;

namespace Backend.UserApi.Parameters
{
    public class LoginParams
    {
        private readonly string _accessToken;
        private readonly AuthenticationMethod _authenticationMethod;
        private readonly string _deviceId;
        private readonly string _carrierId;
        /// <summary>
        /// Mcc through DeviceName are mutable and no constructor sets them, so each stays null
        /// unless assigned.
        /// </summary>
        private string _mcc;
        private string _mnc;
        private string _email;
        private string _idfa;
        private string _timeZone;
        private string _language;
        private string _country;
        private string _deviceName;

        /// <summary>
        /// Leaves the access token null and the authentication method at its enum default.
        /// </summary>
        public LoginParams(string carrierId, string deviceId)
        {
            _carrierId = carrierId;
            _deviceId = deviceId;
        }

        /// <summary>
        /// Chains to the two-argument constructor for the carrier and device ids before storing the
        /// method and token.
        /// </summary>
        public LoginParams(string carrierId, string deviceId, AuthenticationMethod authenticationMethod, string accessToken)
            : this(carrierId, deviceId)
        {
            _authenticationMethod = authenticationMethod;
            _accessToken = accessToken;
        }

        /// <summary>
        /// Internal and not chained, so the carrier id and access token stay null; only code in
        /// this assembly can create a login this way.
        /// </summary>
        internal LoginParams(AuthenticationMethod authenticationMethod, string deviceId)
        {
            _authenticationMethod = authenticationMethod;
            _deviceId = deviceId;
        }

        [StringifyIncluded]
        [ParamName("access_token")]
        public string AccessToken => _accessToken;

        [StringifyIncluded]
        public AuthenticationMethod AuthenticationMethod => _authenticationMethod;

        [StringifyIncluded]
        public string DeviceId => _deviceId;

        [ParamName("carrier_id")]
        [StringifyIncluded]
        public string CarrierId => _carrierId;

        public string Mcc
        {
            get
            {
                return _mcc;
            }
            set
            {
                _mcc = value;
            }
        }

        public string Mnc
        {
            get
            {
                return _mnc;
            }
            set
            {
                _mnc = value;
            }
        }

        public string Email
        {
            get
            {
                return _email;
            }
            set
            {
                _email = value;
            }
        }

        public string Idfa
        {
            get
            {
                return _idfa;
            }
            set
            {
                _idfa = value;
            }
        }

        /// <summary>
        /// Among the settable properties only TimeZone and DeviceName have a ParamName; this one is
        /// tz.
        /// </summary>
        [ParamName("tz")]
        public string TimeZone
        {
            get
            {
                return _timeZone;
            }
            set
            {
                _timeZone = value;
            }
        }

        public string Language
        {
            get
            {
                return _language;
            }
            set
            {
                _language = value;
            }
        }

        public string Country
        {
            get
            {
                return _country;
            }
            set
            {
                _country = value;
            }
        }

        [ParamName("device_name")]
        public string DeviceName
        {
            get
            {
                return _deviceName;
            }
            set
            {
                _deviceName = value;
            }
        }

        /// <summary>
        /// Static, and each read returns a new mapper.
        /// </summary>
        internal static Mappers.LoginResponseMapper ResponseMapper => new Mappers.LoginResponseMapper();

        public override string ToString() => this.AttributesToString();
    }
}
