/*
 * Verification reply that adds no fields to the base response.
 */
namespace Backend.UserApi.Responses;

public class VerifyResponse : BaseBackendResponse
{
}
