/*
 * Wraps the network rules as one string, which only code in this assembly can assign through the
 * internal setter.
 */
using Newtonsoft.Json;

namespace Backend.UserApi.Responses {
    public class NetworkRulesResponse : BaseBackendResponse {
        string rules;

        public string Rules {
            get => rules;
            internal set => rules = value;
        }

        public NetworkRulesResponse() {
        }

    }
}
