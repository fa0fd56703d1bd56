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
      // Matches a single- or double-quoted key, a colon and its value, which is either a quoted string
      // or a bare token such as a number or boolean. Backslash-escaped quotes are allowed inside quoted strings.
      // The surrounding quotes stay in each key and quoted value.
      var regex = new Regex("(?<key>([\"'])(?:(?=(\\\\?))\\2.)*?\\1)\\s*:\\s*(?<value>([\"'])(?:(?=(\\\\?))\\4.)*?\\3|[^\\s,{}\\[\\]]+)");
      var pairs = regex.Matches(data);

      // Each match holds a key together with its value.
      for (var i = 0; i < pairs.Count; i++)
      {
        response.Config.Add(pairs[i].Groups["key"].Value, pairs[i].Groups["value"].Value);
      }
    }
  }
}
