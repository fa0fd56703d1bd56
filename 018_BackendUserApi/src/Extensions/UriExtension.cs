/*
 * Extension methods that build query strings by appending URL-encoded name=value pairs to a Uri.
 * BuildUrlParameters filters the pairs and applies them in order through AddParameterIfNotNull,
 * which skips empty values. AddParameter does the appending.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using Backend.UserApi.Misc;

namespace Backend.UserApi.Extensions
{
    internal static class UriExtension
    {
        internal static Uri AddParameter(this Uri url, string paramName, object paramValue)
        {
            // Keeps any existing query unchanged and appends after it, so a repeated name is added
            // again rather than replaced.
            var uriBuilder = new UriBuilder(url);
            var sb = new StringBuilder();

            var queryToAppend = uriBuilder.Query.TrimStart('?');
            var parValue = paramValue?.ToString() ?? string.Empty;
            parValue = WebUtility.UrlEncode(parValue);

            if (string.IsNullOrEmpty(queryToAppend))
            {
                sb.Append(paramName);
                sb.Append("=");
                sb.Append(parValue);
            }
            else
            {
                sb.Append(queryToAppend);
                sb.Append("&");
                sb.Append(paramName);
                sb.Append("=");
                sb.Append(parValue);
            }

            uriBuilder.Query = null; // Clears the old query string.
            uriBuilder.Query = sb.ToString();

            return uriBuilder.Uri;
        }

        internal static Uri AddParameterIfNotNull(this Uri url, string paramName, object paramValue)
        {
            if (paramValue == null)
            {
                return url;
            }

            // Values whose ToString() is empty are also skipped, so an empty string never produces
            // a bare "name=".
            return string.IsNullOrEmpty(paramValue.ToString()) ? url : url.AddParameter(paramName, paramValue);
        }

        internal static Uri BuildUrlParameters(this Uri url, params QueryKeyValue[] keys)
        {
            // Drops null entries and the request-token key, then appends the remaining pairs in
            // array order; with no keys the url is returned unchanged.
            return keys
                .Where(x => x != null && x.Key != RequestTokenHelper.RequestTokenName)
                .Aggregate(url, (current, key) => current.AddParameterIfNotNull(key.Key, key.Value));
        }
    }
}
