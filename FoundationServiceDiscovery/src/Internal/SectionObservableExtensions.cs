/*
 * Wraps a section stream so that each section passing through can be written to the trace log with
 * its key, metadata id, source from custom data and payload as compact JSON, then pushed on
 * unchanged. The logging work, including JSON conversion, runs only when the trace level is
 * enabled.
 */
using NLog;
using System;
using System.Globalization;
using Foundation.Annotations;
using Foundation.Common.Reactive;
using Newtonsoft.Json;

namespace Foundation.ServiceDiscovery.Internal
{
    internal static class SectionObservableExtensions
    {
        /// <summary>Returns section observable wrapped in trace log.</summary>
        public static IObservable<IRawSection> WithTrace(this IObservable<IRawSection> observable, ILogger logger)
        {
            return new TracedSectionObservable(observable, logger);
        }

        private sealed class TracedSectionObservable : ProxyObserver<IRawSection>
        {
            private readonly ILogger logger;

            public TracedSectionObservable(IObservable<IRawSection> source, ILogger logger)
                : base(source)
            {
                Check.NotNull(logger, nameof(logger));
                this.logger = logger;
            }

            public override void OnNext(IRawSection section)
            {
                if (this.logger.IsTraceEnabled)
                {
                    // The result is ignored, so the message is written whether or not a source was
                    // found.
                    section.CustomData.TryGetSource(out var source);
                    var payload = string.Empty;
                    // An empty payload skips JSON conversion and is logged as an empty string.
                    if (section.Value.Length > 0)
                    {
                        // A ServiceDiscoveryException from conversion leaves the payload empty, so
                        // the section is still traced and pushed; other exceptions are not caught
                        // here.
                        try
                        {
                            payload = section.ToJsonObject().ToString(Formatting.None);
                        }
                        catch (ServiceDiscoveryException)
                        {
                        }
                    }

                    this.logger.Trace(CultureInfo.InvariantCulture, "Get \"{0}\" with id \"{1}\" from \"{2}\". Payload: \"{3}\".", section.SectionKey, section.Metadata.Id, source, payload);
                }

                // Runs after the trace block whatever the log level.
                this.Push(section);
            }
        }
    }
}
