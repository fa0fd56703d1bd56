/*
 * Adds backend result-code handling on top of raw JSON mapping. After the raw parse, the textual
 * result is matched to a ResponseResult. An error message is then set when the reply carries an
 * error or is not authorized.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Runtime.Serialization;

using Backend.UserApi.Misc;
using Backend.UserApi.Model.Enums;
using Backend.UserApi.Responses;

namespace Backend.UserApi.Mappers
{
  internal abstract class ResponseMapper<T> : RawResponseMapper<T> where T : BaseBackendResponse, new()
  {
    protected override T FromResponse(string content, HttpResponseMessage message)
    {
      try
      {
        var relation = base.FromResponse(content, message);
        return Deserialize(content, relation);
      }
      catch (SerializationException ex)
      {
        var response = (T)Activator.CreateInstance(typeof(T), true);
        response.SetError(ex.Message);
        return response;
      }
    }

    private static T Deserialize(string data, T response)
    {
      var result = response.RawResult;
      var mapResult = ParseResponseResult(result);
      response.SetResult(result, mapResult);

      // Example: RawResult "not_authorized" with no Error maps to NotAuthorized, so SetError
      // receives "not_authorized".
      if (string.IsNullOrEmpty(response.Error) && response.Result != ResponseResult.NotAuthorized)
      {
        return response;
      }

      var error = response.Error ?? response.RawResult;
      response.SetError(error);

      return response;
    }

    private static ResponseResult ParseResponseResult(string result)
    {
      if (string.IsNullOrEmpty(result))
      {
        return ResponseResult.None;
      }

      var pair = ResponseResultRelation.ResponseResultPairs
        .FirstOrDefault(x => result.Equals(x.Key, StringComparison.OrdinalIgnoreCase));

      // With no match, FirstOrDefault returns the default pair, whose Key is null, so unknown
      // codes such as "FOO" become None.
      if (pair.Key == null)
      {
        return ResponseResult.None;
      }

      return pair.Value;
    }
  }
}
