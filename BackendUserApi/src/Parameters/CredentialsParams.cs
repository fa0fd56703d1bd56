/*
 * Holds the query for the credentials call. The access token and protocol type are fixed by the
 * constructor, while country and the cert flag are optional setters that are read by reflection
 * when the URL is built.
 */
using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;
using Backend.UserApi.Mappers;
using Backend.UserApi.Misc;

namespace Backend.UserApi.Parameters
{
    public class CredentialsParams
    {
        public CredentialsParams(string accessToken, ProtocolType protocolType) => (AccessToken, ProtocolType) = (accessToken, protocolType);

        [StringifyIncluded, ParamName("access_token")]
        public string AccessToken { get; }

        /// <summary>
        /// Left null unless set, but it is still read as the country key, because every ParamName
        /// property is collected.
        /// </summary>
        [StringifyIncluded, ParamName("country")]
        public string Country { get; set; }

        [StringifyIncluded, ParamName("cert")]
        public bool WithCertificate { get; set; }

        [StringifyIncluded, ParamName("type")]
        public ProtocolType ProtocolType { get; }
        internal static CredentialsResponseMapper ResponseMapper => new CredentialsResponseMapper();

        public override string ToString() => this.AttributesToString();
    }
}
