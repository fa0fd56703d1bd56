using System.Collections.Generic;

namespace Backend.UserApi.Responses
{
    /// <summary>
    /// Response for the get bypass domains endpoint.
    /// </summary>
    public class BypassDomainsResponse : BaseBackendResponse
    {
        /// <summary>
        /// Gets or sets list of the domains.
        /// </summary>
        public IList<string> Domains { get; internal set; }
    }
}
