/*
 * Network rules reply that carries all the rules as a single string.
 */
namespace Backend.UserApi.Responses;

public class NetworkRulesResponse : BaseBackendResponse
{
    public string Rules { get; internal set; }
}
