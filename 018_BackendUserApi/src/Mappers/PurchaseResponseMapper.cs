/*
 * Marks a purchase reply as failed unless the raw body has a literal true isPurchased flag, then
 * sets IsPurchased from the final Result.
 */
using Backend.UserApi.Model.Enums;
using Backend.UserApi.Responses;

namespace Backend.UserApi.Mappers
{
    internal sealed class PurchaseResponseMapper : ResponseMapper<PurchaseResponse>
    {
        protected override PurchaseResponse FromResponse(string content, System.Net.Http.HttpResponseMessage message)
        {
            PurchaseResponse response = base.FromResponse(content, message);
            // This is a plain substring test, so it matches only that exact text, with no space
            // after the colon.
            if (!content.Contains(@"""isPurchased"":true"))
            {
                response.SetError("false");
            }

            // IsPurchased follows Result after any error was set, not the substring test itself.
            response.IsPurchased = response.Result == ResponseResult.Ok;

            return response;
        }
    }
}
