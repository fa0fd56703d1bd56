using System;
using Foundation.Common;
using Foundation.UnifiedAuthentication.State.User;

namespace Foundation.UnifiedAuthentication.State.User
{
    /// <summary>
    /// Provides user status change events.
    /// </summary>
	public interface IUserStatusService
	{
        /// <summary>
        /// Raised on user status change.
        /// </summary>
		event EventHandler<ValueChangedEventArgs<UserStatus>> UserStatusChanged;
	}
}
