/*
 * Maps a WMI user-account result object onto an immutable record. The attributes tie each property
 * to its WMI property name, while Create reads the same properties by hand. It turns numeric codes
 * into enums using the invariant culture and replaces missing strings with empty strings.
 */
using System;
using System.Management;

using Foundation.Annotations;
using Foundation.Common.Instrumentation;

namespace Foundation.Common.Users;

[WmiClass(Name = "Win32_UserAccount")]
public sealed record UserAccount : IEquatable<UserAccount>
{
	[WmiProperty(Name = "AccountType")]
	public UserAccountType AccountType { get; init; }
	
	[WmiProperty(Name = "Disabled")]
	public bool Disabled { get; init; }
	
	[WmiProperty(Name = "LocalAccount")]
	public bool LocalAccount { get; init; }

	[WmiProperty(Name = "Name")]
	public string Name { get; init; } = string.Empty;
	
	[WmiProperty(Name = "SID")]
	public string Sid { get; init; } = string.Empty;

	[WmiProperty(Name = "SIDType")]
	public UserAccountSidType SidType { get; init; }
	
	[WmiProperty(Name = "Status")]
	public string Status { get; init; } = string.Empty;


	public static UserAccount Create(ManagementBaseObject raw)
	{
		Check.NotNull(raw);

		// Convert.ToInt32 accepts whichever integer type WMI boxes. The enum cast does not check
		// the value, so an unlisted code is kept as a raw number.
		var accountType = (UserAccountType)Convert.ToInt32(
			raw.Properties["AccountType"].Value,
			System.Globalization.CultureInfo.InvariantCulture);

		// Unboxing needs a real boolean here, and a null value throws instead of becoming false.
		var disabled = (bool)raw.Properties["Disabled"].Value;
		
		var localAccount = (bool)raw.Properties["LocalAccount"].Value;
		
		// A missing value gives null here, which is replaced by an empty string when the record is
		// built.
		var name = raw.Properties["Name"].Value as string;
		
		var sid = raw.Properties["SID"].Value as string;
		
		var sidType = (UserAccountSidType)Convert.ToInt32(
			raw.Properties["SIDType"].Value,
			System.Globalization.CultureInfo.InvariantCulture);
		
		var status = raw.Properties["Status"].Value as string;

		return new UserAccount
		{
			AccountType = accountType,
			Disabled = disabled,
			LocalAccount = localAccount,
			Name = name ?? string.Empty,
			Sid = sid ?? string.Empty,
			SidType = sidType,
			Status = status ?? string.Empty
		};
	}
}
