/*
 * Collects the inputs for a credentials request. The access token and protocol type are fixed by
 * the constructor, and the caller may set a country and a certificate flag afterwards. Each
 * property carries both a ParamName and a StringifyIncluded attribute, and ToString is built from
 * this instance by the AttributesToString extension.
 */
using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;
using Backend.UserApi.Misc;

namespace Backend.UserApi.Parameters
{
    public class CredentialsParams
    {
        private readonly string _accessToken;
        /// <summary>
        /// Not readonly and not set by the constructor, so it stays null unless Country is
        /// assigned.
        /// </summary>
        private string _country;
        /// <summary>
        /// Stays false until WithCertificate is set.
        /// </summary>
        private bool _withCertificate;
        private readonly ProtocolType _protocolType;

        public CredentialsParams(string accessToken, ProtocolType protocolType)
        {
            _accessToken = accessToken;
            _protocolType = protocolType;
        }

        [ParamName("access_token")]
        [StringifyIncluded]
        public string AccessToken => _accessToken;

        [ParamName("country")]
        [StringifyIncluded]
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

        [ParamName("cert")]
        [StringifyIncluded]
        public bool WithCertificate
        {
            get
            {
                return _withCertificate;
            }
            set
            {
                _withCertificate = value;
            }
        }

        [ParamName("type")]
        [StringifyIncluded]
        public ProtocolType ProtocolType => _protocolType;

        /// <summary>
        /// Static, and it returns a new mapper on every read.
        /// </summary>
        internal static Mappers.CredentialsResponseMapper ResponseMapper
        {
            get
            {
                return new Mappers.CredentialsResponseMapper();
            }
        }

        public override string ToString() => this.AttributesToString();
    }
}
