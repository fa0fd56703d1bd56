using System.Collections.Generic;

namespace Backend.UserApi.Model.Network
{
    /// <summary>
    ///     A class for defining wifi network policy.
    /// </summary>
    public sealed class WifiNetworkRule : NetworkRuleBase
    {
        /// <summary>
        ///     Creates an instance of <see cref="WifiNetworkRule" />
        /// </summary>
        /// <param name="ssids"></param>
        /// <param name="bssIds"></param>
        /// <param name="enabled"></param>
        public WifiNetworkRule(IList<string> ssids, IList<string> bssIds, bool enabled)
        {
            // The lists are stored as given, so later changes by the caller show through this
            // rule.
            SsIds = ssids;
            BssIds = bssIds;
            // Enabled is fixed at construction; only the lists' contents can change afterwards.
            Enabled = enabled;
        }

        /// <summary>
        ///     Defines ssids
        /// </summary>
        public IList<string> SsIds { get; }

        /// <summary>
        ///     Defines bssids
        /// </summary>
        public IList<string> BssIds { get; }

        /// <summary>
        ///     Defines network rule type
        /// </summary>
        public override NetworkType NetworkType => NetworkType.Wifi;

        /// <summary>
        ///     Whether the rule is enabled or not
        /// </summary>
        public override bool Enabled { get; }
    }
}
