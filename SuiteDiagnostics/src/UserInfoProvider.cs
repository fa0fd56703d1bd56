/*
 * Supplies user identity details for error tracking. IsAdmin comes straight from the caller
 * identity. UserId and UserEmail are read from the user data container, under UserData, then the
 * caller's Id, then the requested key. Every property access reads storage again, with no caching.
 */
using Foundation.Annotations;
using Foundation.Common.Data.Persistence;
using Foundation.ErrorTracking;
using Foundation.Sdk;
using Suite.Identity;

namespace Suite.Diagnostics
{
	internal sealed class UserInfoProvider : IUserInfoProvider
	{
		private readonly IDataContainer _userDataContainer;
		private readonly ICallerIdentity _callerIdentity;

		public UserInfoProvider(IDataContainerCatalog dataContainerCatalog, ICallerIdentity callerIdentity)
		{
			dataContainerCatalog.NotNull(nameof(dataContainerCatalog));
			callerIdentity.NotNull(nameof(callerIdentity));

			_userDataContainer = dataContainerCatalog.UserDataContainer;
			_callerIdentity = callerIdentity;
		}

		public string UserId => ReadUserData("user_id");

		public string UserEmail => ReadUserData("user_email");

		public bool IsAdmin => _callerIdentity.IsAdmin;

		private string ReadUserData(string key)
		{
			if (!_userDataContainer.TryOpenReadOnly("UserData", out var rootReader))
			{
				// A missing level at any depth yields an empty string rather than null or an
				// exception, so callers cannot tell "not stored" from "stored empty".
				return string.Empty;
			}

			// Each opened reader is disposed through using, including on the early returns inside.
			using (rootReader)
			{
				if (!rootReader.TryOpenReadOnly(_callerIdentity.Id, out var userReader))
				{
					return string.Empty;
				}

				using (userReader)
				{
					// Values are read with TryReadSecure, the container's secure read.
					if (userReader.TryReadSecure(key, out string value))
					{
						return value;
					}
				}
			}

			return string.Empty;
		}
	}
}
