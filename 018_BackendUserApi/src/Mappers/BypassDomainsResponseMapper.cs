/*
 * Turns a plain-text body with one domain per line into the response's Domains list, after the
 * base mapper has built the response and set its success flags.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Backend.UserApi.Responses;

#pragma warning disable S3218

namespace Backend.UserApi.Mappers
{
    internal sealed class BypassDomainsResponseMapper : ResponseMapper<BypassDomainsResponse>
    {
        /// <summary>
        /// Only '\n' splits lines, so a '\r' before it stays at the end of that domain.
        /// </summary>
        internal static readonly char[] NewLineSeparator = { '\n' };

        protected override BypassDomainsResponse FromResponse(string content, HttpResponseMessage message)
        {
            var response = base.FromResponse(content, message);

            // && binds tighter than ||, so the response is returned unchanged when both flags are
            // false, or when content is null or empty whatever the flags say.
            if (!response.DeserializingSucceeded && !response.RequestSucceeded || string.IsNullOrEmpty(content))
            {
                return response;
            }

            // Example: "a.com\n\nb.com\n" gives two entries, a.com and b.com, because blank lines
            // are dropped.
            var splitLines = content.Split(NewLineSeparator, StringSplitOptions.RemoveEmptyEntries);

            response.Domains = new List<string>(splitLines.Length);
            response.Domains.AddRange(splitLines);

            return response;
        }
    }
}
