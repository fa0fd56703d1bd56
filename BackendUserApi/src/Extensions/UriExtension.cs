/*
 * Appends URL-encoded query parameters to a Uri with one UriBuilder pass per parameter. It also
 * folds a list of key/value pairs into the query and drops the access token key.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using JetBrains.Annotations;
using Backend.UserApi.Constants;
using Backend.UserApi.Misc;

// ReSharper disable CheckNamespace
namespace Backend.UserApi.Extensions
{
    /// <summary>
    /// Uri構築拡張クラス
    /// </summary>
    [PublicAPI]
    internal static class UriExtension
    {
        /// <summary>
        /// Existing parameters are kept and the new one is appended, never replaced: adding b="x y"
        /// to ?a=1 gives ?a=1&amp;b=x+y, and a null value gives b= with no value.
        /// </summary>
        internal static Uri AddParameter(this Uri url, string paramName, object paramValue)
        {
            var uriBuilder = new UriBuilder(url);

            var sb = new StringBuilder();
            // The Query getter includes the leading ?, so it is trimmed before the query is
            // rebuilt, which avoids a doubled ?.
            string query = uriBuilder.Query.TrimStart('?');
            var tmpParamValue = paramValue?.ToString() ?? string.Empty;
            string value = WebUtility.UrlEncode(tmpParamValue);

            if (string.IsNullOrEmpty(query))
            {
                // 1個目のクエリ列を文字列構築
                sb.Append(paramName);
                sb.Append('=');
                sb.Append(value);
            }
            else
            {
                // 2個目以降のクエリ列を文字列構築
                sb.Append(query);
                sb.Append('&');
                sb.Append(paramName);
                sb.Append('=');
                sb.Append(value);
            }

            uriBuilder.Query = null; // nullでクリアしてパラーメタが被ってないように
            uriBuilder.Query = sb.ToString();
            return uriBuilder.Uri;
        }

        internal static Uri AddParameterIfNotNull(this Uri url, string paramName, object paramValue)
        {
            if (paramValue != null)
            {
                string paramText = paramValue.ToString() ?? string.Empty;
                // Values whose text is empty are skipped just like nulls.
                if (!string.IsNullOrEmpty(paramText))
                {
                    return url.AddParameter(paramName, paramValue);
                }
            }

            return url;
        }

        internal static Uri BuildUrlParameters(this Uri url, params QueryKeyValue[] keys)
        {
            // Null entries and the access token key never reach the URL, and each remaining pair
            // is added in turn to the Uri built so far.
            return keys
                .Where(x => x != null && x.Key != DeviceDataKey.AccessToken)
                .Aggregate(url,
                    (current, key) => current.AddParameterIfNotNull(key.Key, key.Value));
        }
    }
}
