using System.Runtime.Serialization;
using Foundation.Annotations;

namespace Foundation.Update
{
    /// <summary>
    /// What an offered update brings.
    /// </summary>
    [DataContract]
    public sealed class UpdateDetails
    {
        private UpdateDetails(SemanticVersion version, string? message, bool isCritical)
        {
            Version = version;
            Message = message;
            IsCritical = isCritical;
        }

        [DataMember]
        public SemanticVersion Version { get; private set; }

        /// <summary>
        /// The text shown to the user about the update; null for the standard text.
        /// </summary>
        [DataMember]
        public string? Message { get; private set; }

        /// <summary>
        /// A critical update is installed even without the user's consent.
        /// </summary>
        [DataMember]
        public bool IsCritical { get; private set; }

        public static UpdateDetails Create(SemanticVersion version, string? message = null, bool isCritical = false)
        {
            return new UpdateDetails(Check.NotNull(version, nameof(version)), message, isCritical);
        }

        public override string ToString() => $"{Version}{(IsCritical ? " (critical)" : string.Empty)}";
    }
}
