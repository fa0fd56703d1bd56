/*
 * Logout reply that adds no fields to the inherited base response.
 */
namespace Backend.UserApi.Responses;

public class LogoutResponse : BaseBackendResponse
{
}
