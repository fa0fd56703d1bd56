/*
 * Builds immutable tracking notes for a URL and a partner. The URL is stored under the Url key and
 * the partner name under the Partner key.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using Suite.Common.Account;

namespace Suite.Client.Presentation.Tracking
{
    public static class SuiteUrlTrackingNotes
    {
        public static ImmutableDictionary<string, object> Create(Uri url, SuitePartner partner) =>
            new Dictionary<string, object>
            {
                [TrackingNoteKeys.Url] = url,
                [TrackingNoteKeys.Partner] = partner == SuitePartner.None ? string.Empty : partner.ToString(),
            }.ToImmutableDictionary();
    }
}
