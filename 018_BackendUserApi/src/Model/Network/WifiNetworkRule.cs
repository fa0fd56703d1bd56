/*
 * Wi-Fi network rule that adds lists of SSIDs and BSSIDs to the enabled flag. Null is accepted for
 * either list.
 */
using System.Collections.Generic;

namespace Backend.UserApi.Model.Network
{
	public sealed class WifiNetworkRule : NetworkRuleBase
	{
		private readonly IList<string> _ssIds;

		private readonly IList<string> _bssIds;

		private readonly bool _enabled;

		public override NetworkType NetworkType
		{
			get
			{
				return NetworkType.Wifi;
			}
		}

		public override bool Enabled
		{
			get
			{
				return _enabled;
			}
		}

		public IList<string> SsIds
		{
			get
			{
				return _ssIds;
			}
		}

		public IList<string> BssIds
		{
			get
			{
				return _bssIds;
			}
		}

		/// <summary>
		/// The lists are stored by reference, not copied. Later changes the caller makes to them
		/// show through SsIds and BssIds.
		/// </summary>
		public WifiNetworkRule(IList<string> ssids, IList<string> bssIds, bool enabled)
		{
			_ssIds = ssids;
			_bssIds = bssIds;
			_enabled = enabled;
		}
	}
}
