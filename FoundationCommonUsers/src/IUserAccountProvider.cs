/*
 * Declares a contract for streaming user accounts asynchronously, with cancellation support.
 */
using System.Collections.Generic;
using System.Threading;

namespace Foundation.Common.Users;

public interface IUserAccountProvider
{
    IAsyncEnumerable<UserAccount> EnumerateUserAccounts(CancellationToken cancellationToken);
}
