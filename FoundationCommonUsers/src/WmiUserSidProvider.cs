/*
 * Collects the SIDs of enabled, local, normal user accounts by filtering the accounts streamed
 * from the injected provider, and returns them through a synchronous method that blocks on the
 * asynchronous enumeration.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Foundation.Annotations;

namespace Foundation.Common.Users
{
	public class WmiUserSidProvider : IUserSidProvider
	{
		private readonly IUserAccountProvider _userAccountProvider;

		public WmiUserSidProvider([NotNull] IUserAccountProvider userAccountProvider)
		{
			Check.NotNull(userAccountProvider, nameof(userAccountProvider));
			_userAccountProvider = userAccountProvider;
		}

		public IEnumerable<string> GetUserSids()
		{
			// Blocks the caller until the whole enumeration finishes, and passes no cancellation.
			return this.GetUserSids(CancellationToken.None)
				.GetAwaiter()
				.GetResult();
		}

		private async Task<IEnumerable<string>> GetUserSids(CancellationToken cancellationToken)
		{
			var result = new List<string>();

			await foreach (var item in _userAccountProvider.EnumerateUserAccounts(cancellationToken).ConfigureAwait(false))
			{
				// An account's SID is kept only when all four conditions hold.
				if (item.AccountType == UserAccountType.NormalAccount && !item.Disabled && item.LocalAccount && item.SidType == UserAccountSidType.SidTypeUser)
				{
					result.Add(item.Sid);
				}
			}

			return result;
		}
	}

}
