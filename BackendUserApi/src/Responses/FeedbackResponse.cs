/*
 * Adds no fields; the outcome is read from the inherited members.
 */
namespace Backend.UserApi.Responses;

using System.Runtime.Serialization;

[DataContract]
public class FeedbackResponse : BaseBackendResponse
{

    public FeedbackResponse() : base() { }
}
