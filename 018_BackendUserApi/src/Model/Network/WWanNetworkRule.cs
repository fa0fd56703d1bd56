/*
 * Network rule for the WWan network type. It only records whether the rule is enabled, fixed at
 * construction.
 */
namespace Backend.UserApi.Model.Network
{
	public sealed class WWanNetworkRule : NetworkRuleBase
	{
		private readonly bool _enabled;

		public override NetworkType NetworkType
		{
			get
			{
				return NetworkType.WWan;
			}
		}

		public override bool Enabled
		{
			get
			{
				return _enabled;
			}
		}

		public WWanNetworkRule(bool enabled)
		{
			_enabled = enabled;
		}
	}
}
