/*
 * Network rule for the LAN network type. It only records whether the rule is enabled, fixed at
 * construction.
 */
namespace Backend.UserApi.Model.Network
{
	public sealed class LanNetworkRule : NetworkRuleBase
	{
		private readonly bool _enabled;

		public override NetworkType NetworkType
		{
			get
			{
				return NetworkType.Lan;
			}
		}

		public override bool Enabled
		{
			get
			{
				return _enabled;
			}
		}

		public LanNetworkRule(bool enabled)
		{
			_enabled = enabled;
		}
	}
}
