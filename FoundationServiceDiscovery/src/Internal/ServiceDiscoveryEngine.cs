/*
 * Resolves configuration sections for subscribers and refreshes them in batches. GetObservable
 * builds the section's parameters and returns a replayed stream. UpdateSections groups requests by
 * parameters and settles each key in order: a quirked section wins outright, then a cached or
 * embedded section is used and is re-requested only if expired, and an unknown key gets a null
 * placeholder and is requested. Remote responses update the shared cache and the per-update result
 * dictionary. The results are then pushed to every active observable whose key matches, while a
 * failed group raises ConfigurationQueryFailed instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Extensions;
using Foundation.Common.Reactive;
using Foundation.Common.Time;
using Foundation.ServiceDiscovery.Internal.Web;

using NLog;

using static Foundation.Common.Diagnostics.ExceptionPolicy;

using ILogger = NLog.ILogger;

namespace Foundation.ServiceDiscovery.Internal
{
    internal sealed class ServiceDiscoveryEngine : IConfigurationDiscoverer, ISectionUpdater, IServiceDiscoveryEvents
    {
        public ServiceDiscoveryEngine(ServiceDiscoveryObservables observables,
                                      IServiceDiscoveryParametersFiller parametersFiller,
                                      IServiceDiscoveryCache serviceDiscoveryCache,
                                      IEmbeddedConfiguration embeddedConfiguration,
                                      IQuirkedConfiguration quirkedConfiguration,
                                      IConfigurationDistributionApi cdmsApi,
                                      ICalendarTimeService calendarTimeService)
        {
            Check.NotNull(observables, nameof(observables));
            Check.NotNull(parametersFiller, nameof(parametersFiller));
            Check.NotNull(serviceDiscoveryCache, nameof(serviceDiscoveryCache));
            Check.NotNull(embeddedConfiguration, nameof(embeddedConfiguration));
            Check.NotNull(quirkedConfiguration, nameof(quirkedConfiguration));
            Check.NotNull(cdmsApi, nameof(cdmsApi));
            Check.NotNull(calendarTimeService, nameof(calendarTimeService));

            m_observables = observables;
            m_parametersFiller = parametersFiller;
            m_serviceDiscoveryCache = serviceDiscoveryCache;
            m_embeddedConfiguration = embeddedConfiguration;
            m_quirkedConfiguration = quirkedConfiguration;
            m_cdmsApi = cdmsApi;
            m_calendarTimeService = calendarTimeService;

            // Default polling interval, used until a successful remote response replaces it.
            UpdateInterval = TimeSpan.FromMinutes(15);
        }

        public event EventHandler<ValueEventArgs<IReadOnlyCollection<SectionParametersQuery>>>
            ConfigurationQueryFailed;

        public TimeSpan UpdateInterval { get; private set; }

        public IEnumerable<SectionParametersQuery> CurrentlyConsumedSections
        {
            get
            {
                // Lazily projected, so each enumeration reflects the observables active at that
                // moment.
                return m_observables.ActiveObservables.Select(observable => observable.Key);
            }
        }

        public IObservable<IRawSection> GetObservable(SectionKey key,
                                                      Reason reason,
                                                      Action<IServiceDiscoveryParametersBuilder> buildParametersAction)
        {
            Check.NotNull(key, nameof(key));
            Check.NotNull(reason, nameof(reason));
            Check.NotNull(buildParametersAction, nameof(buildParametersAction));

            // The filler runs before the caller's action, so the action sees a builder already
            // populated for this key.
            var parameters = GetParameters(key, buildParametersAction);
            var parametersQuery = new SectionParametersQuery(key, parameters)
            {
                Reason = reason,
            };

            // DistinctUntilChanged drops pushes whose metadata compares equal to the previous one,
            // and Replay(1) retains the latest section for later subscribers.
            return m_observables
                  .GetObservable(parametersQuery).Output
                  .DistinctUntilChanged(section => section.Metadata, SectionMetadataEqualityComparer.Instance)
                  .Replay(1)
                  .WithTrace(s_logger);
        }

        public async Task UpdateSections(IReadOnlyCollection<SectionParametersQuery> queryKeys,
                                        CancellationToken cancellationToken)
        {
            Check.NotNull(queryKeys, nameof(queryKeys));

            // A per-update sequence number that keeps trace lines from concurrent updates apart.
            var id = Interlocked.Increment(ref m_updates);

            if (s_logger.IsTraceEnabled)
            {
                s_logger.Trace(CultureInfo.InvariantCulture, "{0} {1:D3}: {2:s}", "BEGIN_UPDATE", id, string.Join(",", queryKeys.Select(key => key.SectionKey)));
            }

            // With this comparer, queries that differ only in Reason share one entry.
            var result = new Dictionary<SectionParametersQuery, IRawSection>(SectionParametersQuery.AnyReasonComparer);

            // Each distinct parameter set becomes a separate group and at most one remote request.
            var groupByParameters = queryKeys.GroupBy(queryKey => queryKey.Parameters);

            foreach (var group in groupByParameters)
            {
                var part = group.Key;
                var query = ProcessCachedKeys(group, result, part);

                if (!query.IsEmpty)
                {
                    try
                    {
                        var delay = await RequestMissingKeys(part, query, result, cancellationToken).ConfigureAwait(false);

                        // When several groups succeed, the interval from the last one processed is
                        // kept.
                        UpdateInterval = delay;
                    }
                    catch (ServiceDiscoveryException)
                    {
                        // The group's entries already in result, whether cached, embedded or null
                        // placeholders, stay there and are still pushed below.
                        s_logger.Error(CultureInfo.InvariantCulture, "An error occurred while requesting. Notifying subscribers about the error. Keys: {FailedKeys}", string.Join(",", group.Select(key => key.SectionKey)));
                        // Only the keys that needed fetching are reported, each paired with this
                        // group's parameters.
                        ConfigurationQueryFailed?.Invoke(this, new ValueEventArgs<IReadOnlyCollection<SectionParametersQuery>>(query.ToSectionMetadata().Select(key => new SectionParametersQuery(key.Key, part)).ToReadOnlyCollection()));
                    }
                }
            }

            // Runs even if some groups failed, so subscribers still receive whatever could be
            // resolved.
            PushResult(result);

            s_logger.Trace(CultureInfo.InvariantCulture, "END_UPDATE: {0}", "Success");
        }

        private ServiceDiscoveryQuery ProcessCachedKeys(
            IGrouping<ServiceDiscoveryParameters, SectionParametersQuery> group,
            Dictionary<SectionParametersQuery, IRawSection> result,
            ServiceDiscoveryParameters parameters)
        {
            // The last non-empty reason in the group is used. For reasons [A, Empty, B] the query
            // gets B, and if every reason is empty it gets Reason.Empty.
            var reason = group.LastOrDefault(parametersQuery => parametersQuery.Reason != Reason.Empty)?.Reason ?? Reason.Empty;

            var query = new ServiceDiscoveryQuery().WithReason(reason);

            // Deduplicating with the same comparer as result keeps result.Add from throwing on
            // queries that differ only in Reason.
            foreach (var queryKey in group.Distinct(SectionParametersQuery.AnyReasonComparer))
            {
                var key = queryKey.SectionKey;

                // A quirked section is delivered as is and is never requested or checked for
                // expiry.
                if (m_quirkedConfiguration.TryGetQuirkedSection(key, out var section))
                {
                    result.Add(queryKey, section);
                    continue;
                }

                if (m_serviceDiscoveryCache.TryGetCachedSection(key, parameters, out section) ||
                    m_embeddedConfiguration.TryGetEmbeddedSection(key, out section))
                {
                    result.Add(queryKey, section);
                    // An expired section is still delivered now, and its metadata goes along with
                    // the key in the remote query.
                    if (section.CustomData.IsExpired(m_calendarTimeService))
                    {
                        query.Add(key, section.Metadata);
                    }
                }
                else
                {
                    // An unresolved key gets a null section, which is pushed unless the response
                    // supplies a replacement.
                    result.Add(queryKey, RawSection.CreateNullSection(key));
                    query.Add(key);
                }
            }

            return query;
        }

        private async Task<TimeSpan> RequestMissingKeys(ServiceDiscoveryParameters parameters,
                                                        ServiceDiscoveryQuery query,
                                                        Dictionary<SectionParametersQuery, IRawSection> result,
                                                        CancellationToken cancellationToken)
        {
            var response = await m_cdmsApi.QuerySectionsAsync(parameters, query, cancellationToken).ConfigureAwait(false);

            // Read once, so every section from this response gets the same fetch time.
            var now = m_calendarTimeService.GetCurrent();
            var processedSections =
                response.Sections.ToDictionary(section => new SectionParametersQuery(section.SectionKey, parameters));

            // Only the requested keys are walked, so any extra sections in the response are
            // ignored.
            var sectionKeys = query.ToSectionMetadata().Select(tuple => tuple.Key)
                                   .Select(key => new SectionParametersQuery(key, parameters));

            foreach (var parametersQuery in sectionKeys)
            {
                var key = parametersQuery.SectionKey;
                if (processedSections.TryGetValue(parametersQuery, out var section))
                {
                    // When the returned section has no value, the copy already in result (cached
                    // or embedded) is kept and only its timestamps are renewed.
                    if (!section.HasValue() && result.TryGetValue(parametersQuery, out var cachedSection))
                    {
                        section = cachedSection;
                    }

                    section.CustomData.SetFetchedTime(now);
                    // For example, fetched at 10:00 with a 15-minute RequestInterval, the section
                    // expires at 10:15 and is re-requested by the next update after that.
                    section.CustomData.SetExpiration(now + response.RequestInterval);
                    m_serviceDiscoveryCache.UpdateCache(key, parameters, section);
                    // The indexer overwrites the placeholder or stale entry that ProcessCachedKeys
                    // added.
                    result[new SectionParametersQuery(key, parameters)] = section;
                }
                else
                {
                    // A requested key missing from the response loses its cache entry, but the
                    // section already in result is still pushed this round.
                    m_serviceDiscoveryCache.ClearCache(key, parameters);
                }
            }

            return response.RequestInterval;
        }

        private void PushResult(Dictionary<SectionParametersQuery, IRawSection> result)
        {
            // Taking a snapshot fixes the set iterated even if observables change during pushing.
            var currentRawSections = m_observables.ActiveObservables.ToList();
            if (s_logger.IsDebugEnabled)
            {
                s_logger.Debug("AllKeys: {Old}; ExclusiveKeys: {New}", string.Join(",", currentRawSections.Select(observable => observable.Key.SectionKey)), string.Join(",", result.Keys.Select(key => key.SectionKey)));
            }

            foreach (var observable in currentRawSections)
            {
                // Observables whose key was not part of this update are left untouched.
                if (!result.TryGetValue(observable.Key, out var rawSection))
                {
                    continue;
                }

                try
                {
                    s_logger.Trace("Pushing {Key}", observable.Key);
                    observable.Push(rawSection);
                }
                catch (ServiceDiscoveryException exception)
                {
                    s_logger.Error(exception, "failed to push section {MetadataId}", rawSection.Metadata.Id);
                    // Failures are logged and reported per observable, so one failing subscriber
                    // does not stop the remaining pushes.
                    ReportException(exception);
                }
                catch (Exception e)
                {
                    s_logger.Error(e, "Unknown error while pushing section");
                    ReportException(e);
                }
            }
        }

        private ServiceDiscoveryParameters GetParameters(SectionKey key,
                                                         Action<IServiceDiscoveryParametersBuilder> buildParametersAction)
        {
            // A fresh builder for each call, so parameters never leak between keys.
            var builder = new ServiceDiscoveryParametersBuilder();
            m_parametersFiller.Fill(key, builder);
            buildParametersAction(builder);
            return builder.GetParameters();
        }

        private static readonly ILogger s_logger = LogManager.GetCurrentClassLogger();

        private readonly ServiceDiscoveryObservables m_observables;
        private readonly IServiceDiscoveryParametersFiller m_parametersFiller;
        private readonly IServiceDiscoveryCache m_serviceDiscoveryCache;
        private readonly IEmbeddedConfiguration m_embeddedConfiguration;
        private readonly IQuirkedConfiguration m_quirkedConfiguration;
        private readonly IConfigurationDistributionApi m_cdmsApi;
        private readonly ICalendarTimeService m_calendarTimeService;

        /// <summary>
        /// Incremented only through Interlocked in UpdateSections.
        /// </summary>
        private int m_updates;
    }
}
