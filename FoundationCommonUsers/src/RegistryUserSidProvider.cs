using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace Foundation.Common.Users
{
	/// <summary>
	/// Reads the SIDs of the users that have a profile on this machine from the registry's profile
	/// list. Only domain and local user accounts (S-1-5-21-…) are returned, not the service accounts.
	/// </summary>
	public class RegistryUserSidProvider : IUserSidProvider
	{
		private const string ProfileListKeyPath = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\ProfileList";
		private const string UserSidPrefix = "S-1-5-21-";

		public IEnumerable<string> GetUserSids()
		{
			using (var profileList = Registry.LocalMachine.OpenSubKey(ProfileListKeyPath))
			{
				// No profile list gives no SIDs.
				if (profileList == null)
				{
					return Array.Empty<string>();
				}

				return profileList.GetSubKeyNames()
					.Where(name => name.StartsWith(UserSidPrefix, StringComparison.OrdinalIgnoreCase))
					.ToList();
			}
		}
	}
}
