/*
 * Streams records from an event log, either a live channel or a saved log file, as chosen by the
 * path type. The convenience overloads validate their input and build a query, then hand it to the
 * lazy reader.
 */
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;

namespace Foundation.Diagnostics
{
    public static class EventLogExtensions
    {
        public static IEnumerable<EventRecord> EnumerateEventRecords(string path, PathType pathType, string query)
        {
            Foundation.Annotations.Check.NotEmpty(path, nameof(path));
            Foundation.Annotations.Check.NotEmpty(query, nameof(query));

            return EnumerateEventRecords(new EventLogQuery(path, pathType, query));
        }

        public static IEnumerable<EventRecord> EnumerateEventRecords(string path, PathType pathType)
        {
            Foundation.Annotations.Check.NotEmpty(path, nameof(path));

            return EnumerateEventRecords(new EventLogQuery(path, pathType));
        }

        public static IEnumerable<EventRecord> EnumerateEventRecords(EventLogQuery query)
        {
            // Because this is an iterator, this check runs on the first MoveNext rather than at
            // the call.
            Foundation.Annotations.Check.NotNull(query, nameof(query));

            using (var eventReader = new EventLogReader(query))
            {
                for (var eventRecord = eventReader.ReadEvent();
                        eventRecord != null;
                        eventRecord = eventReader.ReadEvent())
                {
                    yield return eventRecord;
                }

                // Reached only after ReadEvent returns null at the end of the log. Stopping early
                // skips this call, though the using still disposes the reader.
                eventReader.CancelReading();
            }
        }
    }
}
