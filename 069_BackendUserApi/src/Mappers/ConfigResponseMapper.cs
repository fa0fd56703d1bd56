using System.Net.Http;
using System.Text.RegularExpressions;
using Backend.UserApi.Responses;

namespace Backend.UserApi.Mappers
{
  internal class ConfigResponseMapper : ResponseMapper<ConfigResponse>
  {
    protected override ConfigResponse FromResponse(string content, HttpResponseMessage message)
    {
      var response = base.FromResponse(content, message);
      if (!response.DeserializingSucceeded)
      {
        return response;
      }

      ParseValues(response, content);

      return response;
    }

    private static void ParseValues(ConfigResponse response, string data)
    {
      // Matches single- or double-quoted strings and allows backslash-escaped quotes inside them.
      // The surrounding quotes stay in each match value.
      var regex = new Regex("([\"'])(?:(?=(\\\\?))\\2.)*?\\1");
      var pairs = regex.Matches(data);

      // Consecutive quoted strings are read as a key followed by its value.
      for (var i = 0; i < pairs.Count; i += 2)
      {
        response.Config.Add(pairs[i].Value, pairs[i + 1].Value);
      }
    }
  }
}
