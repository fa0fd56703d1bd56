/*
 * Watches HTTP responses and, while started, raises a refresh-session event for each 401
 * Unauthorized. Responses from a fixed set of auth-checking paths are skipped. Initialize and
 * Cleanup only set or clear the started flag.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using Foundation.Tracking.Web;
using Suite.Common.Web;

namespace Suite.Service.Account.Auth
{
    internal sealed class RefreshAuthSessionByUnauthorizedResponseTrigger
        : IRefreshAuthSessionTrigger,
            IHttpResponseConsumer
    {
        /// <summary>
        /// Matched case-insensitively against the path alone, so "/Login?x=1" is skipped like
        /// "/login", while the query string plays no part.
        /// </summary>
        private static readonly HashSet<string> SuiteWebsiteAuthCheckingEndpoints = new(StringComparer.OrdinalIgnoreCase)
        {
            "/login",
            "/system-info",
            "/suite/client-remote-service-ws-sync",
            "/suite/dotnet-option-codes",
            "/suite/windows-features"
        };

        private bool isStarted;
        
        public event EventHandler<RefreshAuthSessionTriggerEventArgs>? TriggerRefreshAuthSession;

        public void Initialize()
        {
            isStarted = true;
        }

        public void Cleanup()
        {
            isStarted = false;
        }

        /// <summary>
        /// Expects a response carrying its request message and URI; the null-forgiving operators
        /// only silence warnings, so a missing one throws at runtime.
        /// </summary>
        public void Consume(HttpResponseMessage httpResponse)
        {
            if (!isStarted)
            {
                return;
            }

            // Ignore responses for authentication checking endpoints as auth refresh could deadlock re-attempting
            // auth check, forming an infinite loop: responding to 401 with auth refresh re-triggering auth check and
            // again responding with 401 for instance.
            if (SuiteWebsiteAuthCheckingEndpoints.Contains(httpResponse.RequestMessage!.RequestUri!.AbsolutePath))
            {
                return;
            }

            // Only 401 starts a refresh; 403 and every other status are ignored.
            if (httpResponse.StatusCode == HttpStatusCode.Unauthorized)
            {
                TriggerRefreshAuthSession?.Invoke(this, new RefreshAuthSessionTriggerEventArgs(RefreshAuthSessionTriggerReason.UnauthorizedResponse));
            }
        }
    }
}
