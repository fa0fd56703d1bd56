namespace Suite.Service.Av
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using System.Runtime.Serialization;
    using Foundation.Common;
    using Foundation.Common.Data;

    [Serializable]
    [KnownType(typeof(Dictionary<string, string>))]
    public record ScanActionMetadata
    {
        /// <summary>
        /// Shared instance with an empty reason and no payload entries; its payload is a copied
        /// empty dictionary.
        /// </summary>
        public static readonly ScanActionMetadata Empty = new(
            Foundation.Common.Reason.Empty,
            ImmutableDictionary<string, string>.Empty);

        public ScanActionMetadata(Reason reason, IDictionary<string, string> payload)
        {
            Reason = reason;
            // Copies the payload so later changes to the caller's dictionary never show through; a
            // null payload makes this constructor throw.
            _payload = new Dictionary<string, string>(payload);
        }

        /// <summary>
        /// An action with a reason only, and no payload entries.
        /// </summary>
        public ScanActionMetadata(Reason reason)
            : this(reason, ImmutableDictionary<string, string>.Empty)
        {
        }

        public Reason Reason { get; }

        /// <summary>
        /// Held in a field of the concrete type: Mono's JSON data contract serializer, which
        /// persists the scan history, refuses a dictionary in a read-only dictionary field.
        /// </summary>
        public IReadOnlyDictionary<string, string> Payload => _payload;

        private readonly Dictionary<string, string> _payload;
    }
}
