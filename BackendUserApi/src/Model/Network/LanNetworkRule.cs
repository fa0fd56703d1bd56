namespace Backend.UserApi.Model.Network
{
    /// <summary>
    ///     Defines Lan network policy
    /// </summary>
    public sealed class LanNetworkRule : NetworkRuleBase
    {
        /// <summary>
        ///     Creates an instance of <see cref="LanNetworkRule" />
        /// </summary>
        /// <param name="enabled"></param>
        public LanNetworkRule(bool enabled)
        {
            // Enabled is fixed at construction; a changed policy needs a new instance.
            Enabled = enabled;
        }

        /// <summary>
        ///     Network rule type
        /// </summary>
        public override NetworkType NetworkType => NetworkType.Lan;

        /// <summary>
        ///     Whether this rule is enabled or not
        /// </summary>
        public override bool Enabled { get; }
    }
}
