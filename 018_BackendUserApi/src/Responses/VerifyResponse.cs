/*
 * Adds no members; the result is carried entirely by the inherited BaseBackendResponse members.
 */
namespace Backend.UserApi.Responses
{
    public class VerifyResponse : BaseBackendResponse
    {
        public VerifyResponse()
        {
        }
    }
}
