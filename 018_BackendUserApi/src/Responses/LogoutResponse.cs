/*
 * Adds no fields of its own; a logout result holds only what BaseBackendResponse holds.
 */
using Newtonsoft.Json;

namespace Backend.UserApi.Responses {
    public class LogoutResponse : BaseBackendResponse {
        public LogoutResponse() {
        }
    }
}
