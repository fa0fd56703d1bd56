/*
 * Builds a query that maps section keys to the id and timestamp metadata already held for them,
 * plus a reason for the request. Callers chain Add and WithReason, and From rebuilds a query from
 * pairs like those returned by ToSectionMetadata.
 */
using System.Collections.Generic;
using Foundation.Annotations;
using Foundation.Common;
using Foundation.Common.Reactive;
using Foundation.Composition;

namespace Foundation.ServiceDiscovery.Internal.Web
{
    internal sealed class ServiceDiscoveryQuery
    {
        #region Data Members

        private readonly Dictionary<SectionKey, SectionMetadata> _sectionMetadataDictionary;

        private Reason _reason;

        #endregion

        #region Public Properties

        public Reason Reason
        {
            get => _reason;

            private set => _reason = value;
        }

        public bool IsEmpty => _sectionMetadataDictionary.Count == 0;

        #endregion

        #region Public Methods

        /// <summary>
        /// Registers the key with blank metadata: an empty id and the Unix epoch as its timestamp.
        /// Adding a key that is already present throws from Dictionary.Add.
        /// </summary>
        public ServiceDiscoveryQuery Add([NotNull] SectionKey sectionKey)
        {
            Check.NotNull(sectionKey, nameof(sectionKey));

            var temp = new SectionMetadata
                       {
                           Id = string.Empty, Timestamp = Chrono.UnixEpochOffsetUtc
                       };

            _sectionMetadataDictionary.Add(sectionKey, temp);

            return this;
        }

        public ServiceDiscoveryQuery Add([NotNull] SectionKey sectionKey, [NotNull] SectionMetadata sectionMetadata)
        {
            Check.NotNull(sectionKey, nameof(sectionKey));

            Check.NotNull(sectionMetadata, nameof(sectionMetadata));

            // Copies the id and timestamp into a new instance, so later changes to the caller's
            // object do not alter the query.
            var temp = new SectionMetadata
                       {
                           Id = sectionMetadata.Id, Timestamp = sectionMetadata.Timestamp
                       };

            _sectionMetadataDictionary.Add(sectionKey, temp);

            return this;
        }

        public ServiceDiscoveryQuery WithReason([NotNull] Reason reason)
        {
            Check.NotNull(reason, nameof(reason));

            // An Empty reason is ignored and leaves any earlier reason in place; the constructor
            // starts the reason as Empty.
            if (reason != Reason.Empty)
            {
                Reason = reason;
            }

            return this;
        }

        #endregion

        #region Scoped Methods

        internal static ServiceDiscoveryQuery From([NotNull] IEnumerable<KeyValuePair<SectionKey, SectionMetadata>> query)
        {
            Check.NotNull(query, nameof(query));

            var retval = new ServiceDiscoveryQuery();

            foreach (var pair in query)
            {
                retval.Add(pair.Key, pair.Value);
            }

            return retval;
        }

        [NotNull]
        internal IEnumerable<KeyValuePair<SectionKey, SectionMetadata>> ToSectionMetadata()
        {
            // Returns the live dictionary rather than a copy, so later Add calls show up in an
            // enumeration the caller still holds.
            return _sectionMetadataDictionary;
        }

        #endregion

        public ServiceDiscoveryQuery()
        {
            _sectionMetadataDictionary = new Dictionary<SectionKey, SectionMetadata>();

            _reason = Reason.Empty;
        }
    }
}
