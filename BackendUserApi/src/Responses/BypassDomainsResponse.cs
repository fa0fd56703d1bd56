/*
 * Carries a list of domain strings that has no DataMember and stays null unless code sets it.
 */
namespace Backend.UserApi.Responses;

using System.Collections.Generic;

public class BypassDomainsResponse : BaseBackendResponse
{
    public IList<string>? Domains { get; internal set; }
}
