/*
 * Holds the values for a node-list request: an access token and a protocol type, both set by the
 * constructor, exposed read-only and marked for the attribute-built text that ToString returns. A
 * response mapper is created once per instance.
 */
using Backend.UserApi.Attributes;
using Backend.UserApi.Extensions;
using Backend.UserApi.Mappers;
using Backend.UserApi.Misc;

namespace Backend.UserApi.Parameters
{
    public class NodesParams
    {
        #region Properties

        [StringifyIncluded]
        public string AccessToken => _accessToken;

        [ParamName("type")]
        [StringifyIncluded]
        public ProtocolType ProtocolType => _protocolType;

        [ParamName("ipv6")]
        [StringifyIncluded]
        public  bool IPv6 => _ipv6;

        /// <summary>
        /// Unlike the static mapper properties of the other parameter types, this returns the
        /// single mapper built in the constructor, so repeated reads share one instance.
        /// </summary>
        internal NodesResponseMapper ResponseMapper => _responseMapper;
        #endregion

        private readonly string _accessToken = default;

        private readonly ProtocolType _protocolType = default;

        private readonly bool _ipv6 = default;

        private readonly NodesResponseMapper _responseMapper = default;

        public NodesParams(string accessToken, ProtocolType protocolType)
        {
            _accessToken = accessToken;
            _protocolType = protocolType;
            _responseMapper = new NodesResponseMapper();
        }

        public override string ToString() => this.AttributesToString();
    }
}
