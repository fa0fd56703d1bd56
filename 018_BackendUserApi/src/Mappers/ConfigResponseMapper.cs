using System.Net.Http;
using System.Text.RegularExpressions;
using Backend.UserApi.Responses;

namespace Backend.UserApi.Mappers
{
    /// <summary>
    /// Extracts key/value pairs from an HTML-like body after the base mapping succeeds.
    /// </summary>
    internal sealed class ConfigResponseMapper : ResponseMapper<ConfigResponse>
    {
        protected override ConfigResponse FromResponse(string content, HttpResponseMessage message)
        {
            var response = base.FromResponse(content, message);

            if (!response.DeserializingSucceeded)
            {
                return response;
            }

            // Non-greedy groups stop each capture at the first delimiter. A newline must follow
            // the '=' or ','.
            var regex = new Regex("<p>(?<key>.*?)(=|,)\n(?<value>.*?)<(br|p)>");
            var matches = regex.Matches(content);

            // Takes matches two at a time: the first supplies the key and the second the value.
            for (var i = 0; i < matches.Count; i += 2)
            {
                response.Config.Add(matches[i].Value, matches[i + 1].Value);
            }

            return response;
        }
    }
}
