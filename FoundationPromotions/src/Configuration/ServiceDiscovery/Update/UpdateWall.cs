/*
 * Describes update walls as records read from service discovery and supplies the discoverer that
 * yields them as an array. UpdateWallDiscoverer ties the UpdateWall[] type to the
 * SectionKeys.UpdateWall section and gives an empty array as its default. Each UpdateWall gathers
 * content blocks, actions and notifications built from the Promotions types, along with Windows
 * version bounds, an architecture string and an interval.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using Foundation.ServiceDiscovery;
using Foundation.ServiceDiscovery.Configuration;

using JetBrains.Annotations;

namespace Foundation.Promotions.Configuration.ServiceDiscovery.Update
{
    // Inside the namespace, so the discovered types win over those of Foundation.Promotions.
    using Foundation.Promotions.Configuration.ServiceDiscovery.Promotions;

    [DataContract]
    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    internal record UpdateWall
    {
        /// <summary>
        /// Shared instance with every property at its default: empty id, architecture and
        /// collections, IsBlocker false, no version bounds and a zero interval.
        /// </summary>
        public static readonly UpdateWall Default = new();

        [DataMember(Name = "id")]
        public string Id { get; init; } = string.Empty;

        [DataMember(Name = "content", IsRequired = true)]
        public IReadOnlyCollection<PromotionContent> Content { get; init; } = Array.Empty<PromotionContent>();

        [DataMember(Name = "actions")]
        public IReadOnlyCollection<PromotionAction> Actions { get; init; } = Array.Empty<PromotionAction>();

        [DataMember(Name = "notifications")]
        public IReadOnlyCollection<PromotionNotification> Notifications { get; init; } = Array.Empty<PromotionNotification>();

        [DataMember(Name = "is_blocker", IsRequired = true)]
        public bool IsBlocker { get; init; } = false;

        /// <summary>
        /// Both version bounds are nullable, so an unset bound stays null instead of holding a
        /// default Version.
        /// </summary>
        [DataMember(Name = "min_windows_version")]
        public Version? MinWindowsVersion { get; init; }

        [DataMember(Name = "max_windows_version")]
        public Version? MaxWindowsVersion { get; init; }

        [DataMember(Name = "architecture")]
        public string Architecture { get; init; } = string.Empty;

        [DataMember(Name = "abstinence_interval")]
        public int AbstinenceInterval { get; init; } = 0;
    }

    /// <summary>
    /// Overrides only the default and the section key; all other discovery behavior comes from
    /// ServiceConfigurationDiscoverer.
    /// </summary>
    [UsedImplicitly]
    internal sealed class UpdateWallDiscoverer : ServiceConfigurationDiscoverer<UpdateWall[]>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateWallDiscoverer"/> class.
        /// </summary>
        /// <param name="configurationDiscoverer"><see cref="IConfigurationDiscoverer"/></param>
        public UpdateWallDiscoverer(IConfigurationDiscoverer configurationDiscoverer) : base(configurationDiscoverer)
        {
        }

        /// <inheritdoc/>
        public override UpdateWall[] DefaultConfiguration { get; } = Array.Empty<UpdateWall>();

        /// <inheritdoc/>
        protected override SectionKey SectionKey => SectionKeys.UpdateWall;
    }
}
