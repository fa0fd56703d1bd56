/*
 * Returns fixed connection values for the Sentry error tracker as constants; nothing is read from
 * configuration, so changing them needs a rebuild.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using Foundation.Annotations;
using Foundation.ErrorTracking.Sentry;

namespace Suite.Diagnostics.Sentry
{
    [Export(typeof(ISentrySecret))]
    internal class SentrySecret : ISentrySecret
    {
        public string DsnPublicKey => "YOUR_SENTRY_PUBLIC_KEY"; //NOSONAR

        public string ProjectId => "YOUR_SENTRY_PROJECT_ID"; //NOSONAR

        public string Address => "sentry-ingest.example";
    }
}
