/*
 * Streams the user accounts whose Domain matches this computer's name, read through WMI as an
 * async sequence. The static constructor registers UserAccount.Create with the class factory
 * before the first instance or static access, so the searcher can turn each raw result into a
 * UserAccount. Results are yielded as the searcher produces them, and cancellation flows into its
 * query.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

using Foundation.Common.Instrumentation;

namespace Foundation.Common.Users;

public sealed class WmiUserAccountProvider : IUserAccountProvider
{
	static WmiUserAccountProvider()
	{
		WmiClassFactory<UserAccount>.RegisterTypeFactory(UserAccount.Create);
	}


	public async IAsyncEnumerable<UserAccount> EnumerateUserAccounts(
		[EnumeratorCancellation] CancellationToken cancellationToken)
	{
		// Mono has no WMI: off Windows there are no accounts to list.
		if (Environment.OSVersion.Platform != PlatformID.Win32NT)
			yield break;

		var condition = new WmiConditionBuilder()
			.Where("Domain", WmiConditionBuilder.Operator.IsEqualTo, Environment.MachineName)
			.Build();

		using var searcher = new AsyncManagementObjectSearcher<UserAccount>(condition);

		await foreach (var item in searcher.Get(cancellationToken).ConfigureAwait(false))
			yield return item;
	}
}
