/*
 * Declares a contract that returns a sequence of user SID strings synchronously.
 */
using System.Collections.Generic;

namespace Foundation.Common.Users;

public interface IUserSidProvider
{
    IEnumerable<string> GetUserSids();
}
