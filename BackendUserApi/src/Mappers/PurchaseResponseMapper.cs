/*
 * Sets an error when the reply text lacks a "result": key, and marks the purchase as made only
 * when the mapped result is Ok.
 */
using System.Net.Http;
using Backend.UserApi.Misc;
using Backend.UserApi.Model.Enums;
using Backend.UserApi.Responses;

namespace Backend.UserApi.Mappers
{
  internal class PurchaseResponseMapper : ResponseMapper<PurchaseResponse>
  {
    protected override PurchaseResponse FromResponse(string content, HttpResponseMessage message)
    {
      var response = base.FromResponse(content, message);
      if (!content.Contains("\"result\":"))
      {
        response.SetError("Response returned no result");
      }

      response.IsPurchased = response.Result == ResponseResult.Ok;

      return response;
    }
  }
}
