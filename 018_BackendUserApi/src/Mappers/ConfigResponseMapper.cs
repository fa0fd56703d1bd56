/*
 * Once the base mapper reports that deserializing succeeded, pulls key/value pairs out of a markup
 * body with a regular expression and adds them to the response's Config.
 */
using System.Net.Http;
using System.Text.RegularExpressions;
using Backend.UserApi.Responses;

namespace Backend.UserApi.Mappers
{
    internal sealed class ConfigResponseMapper : ResponseMapper<ConfigResponse>
    {
        protected override ConfigResponse FromResponse(string content, HttpResponseMessage message)
        {
            var response = base.FromResponse(content, message);

            if (!response.DeserializingSucceeded)
            {
                return response;
            }

            // Key runs lazily from "<p>" to an "=" or "," followed by a newline; value runs lazily
            // to the next "<br" or "<p". Example: "<p>port=\n443<br>" gives key "port", value
            // "443".
            var regex = new Regex("<p>(?<key>.*?)(=|,)\n(?<value>.*?)<(br|p)>");
            var matches = regex.Matches(content);

            // Each match supplies the key and the value through its named groups.
            for (var i = 0; i < matches.Count; i++)
            {
                response.Config.Add(matches[i].Groups["key"].Value, matches[i].Groups["value"].Value);
            }

            return response;
        }
    }
}
